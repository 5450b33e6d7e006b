// Stage names are also the stage column headers of songconfig.csv.
public enum GAME_STAGE
{
    Normal,
    Stretch,
    Nonstop,
    Timing,
    Aiming,
    Relax,
    HyperJump,
    Switching
}
