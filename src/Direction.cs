/// <summary>
/// Turn directions are +1/-1 and sides are numbered 0 to 3 anticlockwise. The rotate helpers wrap
/// modulo 4; for example, rotating Right (0) clockwise gives (0-1+4)%4 = 3, which is Bottom.
/// </summary>
public static class Direction
{
    public const int None = 0;
    public const int Clockwise = -1;
    public const int Anticlockwise = 1;
    public const int Right = 0;
    public const int Top = 1;
    public const int Left = 2;
    public const int Bottom = 3;

    public static int RotateClockwise(int direction)
    {
        return (direction + Clockwise + 4) % 4;
    }

    public static int RotateClockwise(int direction, int dis)
    {
        // Adding 4 keeps the sum non-negative only while dis is between 0 and 4.
        return (direction + Clockwise * dis + 4) % 4;
    }

    public static int RotateAnticlockwise(int direction)
    {
        return (direction + Anticlockwise + 4) % 4;
    }

    public static int RotateAnticlockwise(int direction, int dis)
    {
        return (direction + Anticlockwise * dis + 4) % 4;
    }
}
