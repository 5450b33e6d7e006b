/*
 * Moves the camera rig toward the ball while play is on and control is allowed. X eases by a
 * remote follow speed, while Z and Y ease at a rate tied to Spawner's bmp. Y climbs toward a level
 * taken from the ball's cameraFollowPosition, and when the rig is more than 2 above that level it
 * sinks back at twice the gap per second. Awake finds the glow, camera and effect children by
 * name, and during a boost FixedUpdate keeps the glow on the ball.
 */
using UnityEngine;

//Describes a component for a camera to follow a player
//while he's jumping.
public class Follow : MonoBehaviour
{
	public static Follow f;
	
	//Camera will follow this object
	public GameObject					aim;
	
	public RectTransform 				bgRectTransform;
	
	public RectTransform 				overlayRectTransform;
	
	//Our camera position
	private Vector3 							position;
	
	//Delta's for smooth follow
	private float deltaY, deltaZ;
    [HideInInspector]
    public SpriteRenderer glowEffect_0;
    [HideInInspector]
    public SpriteRenderer glowEffect_1;
    [HideInInspector]
    public Camera mainCamera;
    [HideInInspector]
    public Transform explosionEffect;
    [HideInInspector]
    public Transform boostGemEffect;


    void Awake(){
        // Only the first instance is stored in the static f; later ones still look up their
        // children but are not registered.
        if(f == null)
        {
            f = this;    
        }
        glowEffect_0 = transform.Find("GlowEffect").gameObject.GetComponent<SpriteRenderer>();
        glowEffect_1 = glowEffect_0.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
       
        mainCamera = transform.Find("Main Camera").gameObject.GetComponent<Camera>();
        explosionEffect = transform.Find("BoostExplosion");
        boostGemEffect = transform.Find("BoostGemEffect");
    }

    Vector3 glowEffectPos;

    private void FixedUpdate()
    {
 
        if (Ball.b && GameController.c && Ball.b.gameObject.activeSelf && GameController.c.isBoost)
        {
            glowEffectPos = Ball.b.transform.position;
            glowEffect_0.transform.SetPosition(glowEffectPos, Space.World);
        }
    }
    void Update ()
	{
		if (GameController.c.game && Ball.b.ph.allowForward && GameController.c.isCanControl)
		{
			position = transform.position;
			// Moves a fixed fraction of the X gap each frame; for example, a speed of 0.1 and a
			// gap of 3 moves the rig 0.3.
			float dx = (aim.transform.position.x - transform.position.x) * RemoteVariables.CammeraFollowSpeed;
			
			position.x += dx;
			
			deltaY = aim.transform.position.y - transform.position.y;
			deltaZ = aim.transform.position.z - transform.position.z;
			
			// With a bmp of 120 the factor is 120 × 0.4 / 1000 = 0.048, so the rig covers 4.8% of
			// the Z gap per frame.
			position.z += Spawner.s.bmp * 0.4f / 1000 * deltaZ;
            if (GameController.c.isBoost)
            {
                // During a boost the climb rate is twenty times larger.
                deltaY *= 20;
            }
            if (NowPipeY() > transform.position.y)
            {
                position.y += (Spawner.s.bmp * 0.4f / 1000) * deltaY;
            }
            else
            {
                // A gap of 2 or less above the target level is left alone.
                if (transform.position.y - NowPipeY() > 2)
                {
                    position.y -= (transform.position.y - NowPipeY()) * 2 * Time.deltaTime;
                }
            
            }
            
            transform.position = position;
		}

	}

    private float NowPipeY()
    {
        // The target level is half a block span above the physics follow position.
        return GameController.c.b.ph.cameraFollowPosition.y + RemoteVariables.Block_Span / 2;
    }

}
