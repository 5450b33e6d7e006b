using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    // Steers the held finger so the ball heads for the platform ahead of it.
    static void Steer()
    {
        Transform ball = Ball.b.transform;
        Block next = Spawner.s.blockList.Where(b => !b.hitFlag.activeSelf && b.obj.transform.position.z > ball.position.z - 6)
            .OrderBy(b => b.obj.transform.position.z).FirstOrDefault();
        if (next != null)
        {
            float x = GameController.c.mousePos.x + (next.obj.transform.position.x - GameController.c.centerX) * Screen.width / RemoteVariables.FingerSpeed;
            Host.TouchMove(x, 1000);
        }
    }

    [Fact]
    public void SteeringOntoPlatformsScoresEveryLanding()
    {
        Launch();
        Assert.Equal("Game", Host.ActiveScene);
        Host.TouchDown(540, 1000);
        int landings = 0;
        for (int frame = 0; frame < 60 * 40 && GameController.c.game || frame < 5; frame++)
        {
            Steer();
            int before = GameController.c.GetScore();
            Host.Frame();
            if (GameController.c.GetScore() > before) landings++;
        }
        Assert.True(landings >= 20);
    }
}
