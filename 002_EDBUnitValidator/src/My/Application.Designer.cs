using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace EDB_UnitValidator.My;

[EditorBrowsable(EditorBrowsableState.Never)]
[GeneratedCode("MyTemplate", "8.0.0.0")]
internal class MyApplication : Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase
{
    [DebuggerNonUserCode]
    public MyApplication()
    {
    }
}

[EditorBrowsable(EditorBrowsableState.Never)]
[GeneratedCode("MyTemplate", "8.0.0.0")]
internal class MyComputer : Microsoft.VisualBasic.Devices.Computer
{
    [DebuggerHidden]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public MyComputer()
    {
    }
}
