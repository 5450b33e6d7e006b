/// <summary>
/// Five callbacks a subscriber implements for game start, over, continue, on and off.
/// </summary>
public interface GameSubscriber
{
    void gameOver();
    void gameStart();
    void gameContinue();
    void onGame();
    void offGame();
}
