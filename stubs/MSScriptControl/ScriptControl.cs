// Stands in for the Microsoft Script Control (msscript.ocx, COM type library MSScriptControl),
// as used by ActiveXScripting.ScriptEngine. JScript runs on the Jint interpreter; VBScript
// has no engine here and fails through the script error path.
using System;
using System.Runtime.InteropServices;
using Jint;
using Jint.Parser;
using Jint.Runtime;

namespace MSScriptControl
{
	public delegate void DScriptControlSource_ErrorEventHandler();
	public delegate void DScriptControlSource_TimeoutEventHandler();

	/// <summary>
	/// Details of the last script error.
	/// </summary>
	public class Error
	{
		public int		Number;
		public string	Description	=	"";
		public int		Line;
		public int		Column;

		public void Clear()
		{
			Number		=	0;
			Description	=	"";
			Line		=	0;
			Column		=	0;
		}
	}

	public class ScriptControlClass
	{
		private string	_language	=	"VBScript";
		private int		_timeout	=	10000;
		private Engine	_engine;
		private Error	_error		=	new Error();

		public event DScriptControlSource_ErrorEventHandler		DScriptControlSource_Event_Error;
		public event DScriptControlSource_TimeoutEventHandler	DScriptControlSource_Event_Timeout;

		public string Language
		{
			get { return _language; }
			set { _language = value; Reset(); }
		}

		/// <summary>
		/// Milliseconds a call may run; -1 (or 0) means no limit. Taken when the engine is
		/// built, that is at the next Reset or Language change.
		/// </summary>
		public int Timeout
		{
			get { return _timeout; }
			set { _timeout = value; }
		}

		public Error Error
		{
			get { return _error; }
		}

		/// <summary>
		/// Drops all code and objects.
		/// </summary>
		public void Reset()
		{
			_engine	=	null;
		}

		public void AddObject(string name, object obj, bool addMembers)
		{
			Call(e => e.SetValue(name, obj));
		}

		public void AddCode(string code)
		{
			Call(e => e.Execute(code));
		}

		public void ExecuteStatement(string statement)
		{
			Call(e => e.Execute(statement));
		}

		public object Eval(string expression)
		{
			return Call(e => e.Execute(expression).GetCompletionValue().ToObject());
		}

		/// <summary>
		/// Calls a script function. Objects in args (such as ScriptVariable) are passed by
		/// reference, so the script can set their properties.
		/// </summary>
		public object Run(string procedureName, ref object[] args)
		{
			object[] a = args ?? new object[0];
			return Call(e => e.Invoke(procedureName, a).ToObject());
		}

		private Engine Engine
		{
			get
			{
				string language = (_language ?? "").ToLowerInvariant();
				if (language != "jscript" && language != "javascript")
					throw Fail(429, "The " + _language + " script engine is not available.", 0, 0);

				if (_engine == null)
					_engine = new Engine(o => { if (_timeout > 0) o.TimeoutInterval(TimeSpan.FromMilliseconds(_timeout)); });
				return _engine;
			}
		}

		private void Call(Action<Engine> action)
		{
			Call(e => { action(e); return null; });
		}

		/// <summary>
		/// Runs the call on the engine, turning any failure into the Error details, the Error (or
		/// Timeout) event and a COMException. Numbers: 1002 syntax error, 5022 uncaught script
		/// exception (as JScript gives them), 429 no engine, 18 timeout, 5 any other failure.
		/// </summary>
		private object Call(Func<Engine, object> call)
		{
			Engine engine = Engine;
			try
			{
				engine.ResetTimeoutTicks();
				return call(engine);
			}
			catch (ParserException ex)
			{
				throw Fail(1002, ex.Description, ex.LineNumber, ex.Column);
			}
			catch (JavaScriptException ex)
			{
				throw Fail(5022, ex.Message, ex.LineNumber, ex.Column);
			}
			catch (TimeoutException)
			{
				throw Fail(18, "The script timed out.", 0, 0, DScriptControlSource_Event_Timeout);
			}
			catch (Exception ex)
			{
				throw Fail(5, ex.Message, 0, 0);
			}
		}

		private COMException Fail(int number, string description, int line, int column, DScriptControlSource_TimeoutEventHandler timeout = null)
		{
			_error.Number		=	number;
			_error.Description	=	description;
			_error.Line			=	line;
			_error.Column		=	column;
			if (timeout != null)
				timeout();
			if (DScriptControlSource_Event_Error != null)
				DScriptControlSource_Event_Error();
			return new COMException(description, number);
		}
	}
}
