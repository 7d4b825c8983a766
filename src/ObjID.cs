/// <summary>
/// Integer codes for grid cell types, stored in Obj.type and StageDataUnit.type. isSwitch returns
/// true only for Overturn.
/// </summary>
public static class ObjID
{
    public const int None = 0;
    public const int Brick = 1;
    public const int Stone = 2;
    public const int Ice = 3;
    public const int BreakableStone = 4;
    public const int Overturn = 5;
    public const int Player = 8;
    public const int Goal = 9;
    public const int Ban = 81;
    public const int BanWall = 82;
    public const int Gate = 91;
    public const int Stopper = 92;
    public static bool isSwitch(int type)
    {
        if (type == Overturn)
        {
            return true;
        }
        return false;
    }
}
