using System;
using MSScriptControl;

namespace Vallerio.DataSlave.Scripting
{
	/// <summary>
	/// A script engine wrapper for Script.	The engine uses the MS ScriptControl component within the
  /// MSScriptControl.dll library.  This library must be installed both on the client machine and
  /// on machines used for development.
  /// <seealso live="skip">DataSlave.Datautation.Scripting.ScriptCode</seealso>
  /// <seealso live="skip">DataSlave.Datautation.Scripting.ScriptContext</seealso>
  /// <seealso live="skip">DataSlave.Datautation.Scripting.ScriptObject</seealso>
  /// <seealso live="skip">DataSlave.Datautation.Scripting.ScriptVariable</seealso>
	/// </summary>
	public class ScriptEngine
	{
    
    // Class members used to store information about the scripting model:
    MSScriptControl.ScriptControlClass _scriptControl;
    /// <summary>
    /// The code field is not assigned in the constructor, so execution fails until Code is set.
    /// </summary>
    private ScriptObjects _scriptObjects;
		private ScriptCode _scriptCode;

		public ScriptEngine()
		{
      _scriptControl = new MSScriptControl.ScriptControlClass();
      _scriptObjects = new ScriptObjects();
    }

    // An internal event handler for Scripting Errors:
    private void _scriptControl_DScriptControlSource_Event_Error()
    {
      // Builds the same exception as the execution methods from the control's current Error
      // object.
      throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
    }
    
    private void _scriptControl_DScriptControlSource_Event_Timeout()
    {
      throw new ScriptTimeoutException();
    }

    public int Timeout
    {
      get { return _scriptControl.Timeout; }
      set { _scriptControl.Timeout = value; }
    }
    
    public ScriptCode Code
    {
      get { return _scriptCode; }
      set { _scriptCode = value; }
    }

    public ScriptObjects Objects
    {
      get { return _scriptObjects; }
    }
    
		#region Execution Methods

		/// <summary>
		/// Every call rebuilds the engine from scratch, so state set by earlier statements is lost
		/// between calls.
		/// </summary>
		public void Execute(string statement)
		{
      PrepareScript();
      
      // Try and execute the statement:
      try
      {
        _scriptControl.ExecuteStatement(statement);
      }
      catch
      {
        throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
      }
    }
    
    /// <summary>
    /// Evaluation shares the full reload, so the script's top-level code runs again before each
    /// expression.
    /// </summary>
    public object Evaluate(string expression)
    {
      PrepareScript();

      // Try and evaluate the expression:
      try
      {
        return _scriptControl.Eval(expression);
      }
      catch
      {
        throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
      }
		}

    public object Run (string entryPoint, ref object[] arguments)
    {
      PrepareScript();
      
      // Try and execute the method:
      try
      {
        // The arguments array is passed by reference, so values the script writes back appear in
        // the caller's array.
        return _scriptControl.Run(entryPoint, ref arguments);
      }
      catch (Exception)
      {
        throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
      }
    }
    
		#endregion

		#region Private Methods
    
    private void PrepareScript()
    {
      // Configure our script engine with our code and objects:
      try
      {
        // Language must be set before Reset and AddCode, because the code is parsed in that
        // language.
        _scriptControl.Language = _scriptCode.Language;
        // Reset discards previously added code and objects, preventing duplicates across repeated
        // runs.
        _scriptControl.Reset();
        // Clearing Error keeps a stale error from an earlier call out of the exception built
        // below.
        _scriptControl.Error.Clear();
        _scriptControl.AddCode(_scriptCode.Code);
        
        // Add objects:
        foreach (ScriptObject scriptObject in _scriptObjects)
        {
          // Entries with a null Object are skipped rather than passed to the control.
          if (scriptObject.Object != null)
          {
            _scriptControl.AddObject(scriptObject.Name, scriptObject.Object, scriptObject.AddMembers);
          }
        }
      }
      catch
      {
        throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
      }
		}
    
    #endregion

	}
  
}
