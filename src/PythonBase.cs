using System;
using System.IO;
using System.Text;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using UnityEngine;

/// <summary>
/// Runs the learner's Python code through IronPython in one scope, where the boards set "robot".
/// </summary>
public class PythonBase : MonoBehaviour
{
    public static PythonBase Instance;

    /// <summary>
    /// Building an engine takes long, so all PythonBase objects share one.
    /// </summary>
    private static ScriptEngine engine;
    /// <summary>
    /// Python's print encodes with the engine's output encoding of its creation (the console's),
    /// so the output is read back with it.
    /// </summary>
    private static Encoding encoding;

    public ScriptScope Scope { get; private set; }

    private void Awake()
    {
        Instance = this;
        if (engine == null)
        {
            engine = Python.CreateEngine();
            encoding = engine.Runtime.IO.OutputEncoding;
        }
        Scope = engine.CreateScope();
    }

    /// <summary>
    /// Runs the code in Scope. Returns {"true", printed output} or {"false", error with its line}.
    /// </summary>
    public string[] Run(string code)
    {
        var output = new MemoryStream();
        engine.Runtime.IO.SetOutput(output, encoding);
        try
        {
            engine.Execute(code, Scope);
            return new string[] { "true", encoding.GetString(output.ToArray()) };
        }
        catch (SyntaxErrorException e)
        {
            return new string[] { "false", "Line " + e.Line + ": SyntaxError: " + e.Message };
        }
        catch (Exception e)
        {
            return new string[] { "false", ErrorWithLine(e) };
        }
    }

    /// <summary>
    /// "Line N: Type: message" from the innermost frame of the learner's code, or the Python
    /// traceback when no such frame is known.
    /// </summary>
    private static string ErrorWithLine(Exception e)
    {
        ExceptionOperations operations = engine.GetService<ExceptionOperations>();
        string message, typeName;
        operations.GetExceptionMessage(e, out message, out typeName);
        var frames = operations.GetStackFrames(e);
        // The frames run from the innermost out.
        foreach (var frame in frames)
        {
            if (frame.GetFileLineNumber() > 0)
            {
                return "Line " + frame.GetFileLineNumber() + ": " + message;
            }
        }
        return operations.FormatException(e);
    }
}
