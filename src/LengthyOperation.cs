using System;
using PELTELOR.ElreVia.Core;

/// <summary>
/// Shows a progress indicator for as long as an instance lives; wrap the long task in a using block
/// so Dispose always ends it, even on an exception.
/// </summary>
class LengthyOperation : IDisposable
{
    IProgressCallback _callback;

    public LengthyOperation(string task)
    {
        _callback = PELTELOR.ElreVia.RecipeManEditor.APEnvironment.Engine.StartLengthyOperation();
        // A total of -1 is passed instead of a step count.
        _callback.NextTask(task, -1, string.Empty);
    }

    public void Dispose()
    {
        _callback.Finish();
    }
}
