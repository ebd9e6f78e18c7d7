using System;
using MSScriptControl;

namespace Vallerio.DataSlave.ActiveXScripting
{
	///<summary>
	///Represents an ActiveX scripting engine.
	///</summary>
	public class ScriptEngine
	{
		#region · Instance Fields ·

		private ScriptControlClass		_scriptControl;

		private	ScriptObjects	_scriptObjects;
		private ScriptCode		_scriptCode;

		#endregion

		public ScriptEngine()
		{
			_scriptControl = new ScriptControlClass();
			_scriptControl.DScriptControlSource_Event_Error += new DScriptControlSource_ErrorEventHandler(_scriptControl_DScriptControlSource_Event_Error);
			_scriptControl.DScriptControlSource_Event_Timeout += new DScriptControlSource_TimeoutEventHandler(_scriptControl_DScriptControlSource_Event_Timeout);
			_scriptObjects = new ScriptObjects();
			_scriptCode = new ScriptCode();
		}

		#region · Event Handlers ·

		/// <summary>
		/// This runs from the control's Error event and throws from inside the event callback,
		/// carrying the control's current error details.
		/// </summary>
		private void _scriptControl_DScriptControlSource_Event_Error()
		{
			throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
		}

		/// <summary>
		/// Raised from the control's Timeout event once the script runs past the Timeout setting.
		/// </summary>
		private void _scriptControl_DScriptControlSource_Event_Timeout()
		{
			throw new ScriptTimeoutException();
		}

		#endregion

		#region · Instance Properties ·

		///<summary>
		///Gets or sets the number of milliseconds until the ActiveX script code times out.
		///</summary>
		public int	Timeout
		{
			get
			{
				return _scriptControl.Timeout;
			}
			set
			{
				_scriptControl.Timeout	=	value;
			}
		}

		///<summary>
		///The ActiveX script code.
		///</summary>
		public ScriptCode	Code
		{
			get
			{
				return _scriptCode;
			}
			set
			{
				_scriptCode	=	value;
			}
		}

		///<summary>
		///A ScriptObjects collection containing COM objects to make available to the ActiveX script.
		///</summary>
		public ScriptObjects Objects
		{
			get
			{
				return _scriptObjects;
			}
		}
		#endregion

		#region · Instance Methods ·

		///<summary>
		///Executes the statment within the context of the ActiveX code.
		///</summary>
		///<param name="statement">A statement (e.g. Application.Quit) to execute on the scripting engine.</param>
		public void Execute(string statement)
		{
			// The engine is rebuilt on every call, so changes to Code or Objects take effect on
			// the next call and no script state survives between calls.
			PrepareScript();

			try
			{
				_scriptControl.ExecuteStatement(statement);
			}
			catch
			{
				// Any failure is reported from the control's Error object, so the number, line and
				// column are whatever the control last recorded.
				throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
			}
		}
		
		///<summary>
		///Evaluates the expression within the context of the ActiveX code.
		///</summary>
		///<param name="expression">An expression (e.g. Application.Name) to evaluate using the scripting engine.</param>
		///<returns>
		///The result of evaluating the expression.
		///</returns>
		public object Evaluate(string expression)
		{
			PrepareScript();

			try
			{
				return _scriptControl.Eval(expression);
			}
			catch
			{
				throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
			}
		}
		
		///<summary>
		///Runs a procedure within the context of the ActiveX code.
		///</summary>
		///<param name="entryPoint">The name of the procedure to run.</param>
		///<param name="arguments">An array of objects to pass to the procedure as arguments.</param>
		///<returns>
		///The result of running the procedure.
		///</returns>
		public object Run(string entryPoint, ref object[] arguments)
		{
			PrepareScript();

			try
			{
				// The arguments array is passed by reference so values the procedure changes can
				// flow back to the caller.
				return _scriptControl.Run(entryPoint, ref arguments);
			}
			catch(Exception)
			{
				throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
			}
		}

		///<summary>
		///Prepares the script control to run code.
		///</summary>
		///<remarks>
		///This is called by Execute, Evaluate and Run automatically.
		///</remarks>
		private void PrepareScript()
		{
			try
			{
				// Language is set before Reset and AddCode so the code is parsed by the chosen
				// engine.
				_scriptControl.Language	=	_scriptCode.Language;
				_scriptControl.Reset();
				
				// Clearing the error first keeps details from an earlier run out of a new
				// exception.
				_scriptControl.Error.Clear();
				_scriptControl.AddCode(_scriptCode.Code);

				foreach(ScriptObject scriptObject in _scriptObjects)
				{
					// Entries with no object are skipped instead of being added under their name.
					if(scriptObject.Object != null)
					{
						_scriptControl.AddObject(scriptObject.Name, scriptObject.Object, scriptObject.AddMembers);
					}
				}
			}
			catch
			{
				// Failures while loading code or adding objects, such as syntax errors, surface as
				// the same exception type as run errors.
				throw new ScriptErrorException(_scriptControl.Error.Number, _scriptControl.Error.Description, _scriptControl.Error.Line, _scriptControl.Error.Column);
			}
		}
		#endregion
	}
}
