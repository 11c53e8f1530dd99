namespace EDB_UnitValidator.My;

internal static class MyProject
{
    private static readonly MyComputer computer = new MyComputer();

    public static MyComputer Computer => computer;
}
