using System;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// Tells about a run of a map; Success is set once the run has ended.
	/// </summary>
	public class MapExecutionEventArgs : EventArgs
	{
		private Map _map;
		private bool _success;

		public MapExecutionEventArgs(Map map, bool success)
		{
			this._map = map;
			this._success = success;
		}

		public Map Map { get { return this._map; } }
		public bool Success { get { return this._success; } }
	}

	/// <summary>
	/// Tells about a function the map is about to execute, or has executed. Setting Cancel before
	/// it runs skips it (how the editor answers a function whose mode is PromptExecute).
	/// </summary>
	public class FunctionExecutionEventArgs : EventArgs
	{
		private Function _function;
		private bool _cancel;

		public FunctionExecutionEventArgs(Function function)
		{
			this._function = function;
		}

		public Function Function { get { return this._function; } }
		public bool Cancel { get { return this._cancel; } set { this._cancel = value; } }
	}

	/// <summary>
	/// Asks whether a link may be made; setting Cancel refuses it.
	/// </summary>
	public class LinkQueryEventArgs : EventArgs
	{
		private SourceParameter _source;
		private TargetParameter _target;
		private bool _cancel;

		public LinkQueryEventArgs(SourceParameter source, TargetParameter target)
		{
			this._source = source;
			this._target = target;
		}

		public SourceParameter Source { get { return this._source; } }
		public TargetParameter Target { get { return this._target; } }
		public bool Cancel { get { return this._cancel; } set { this._cancel = value; } }
	}

	/// <summary>
	/// Tells which file a map was opened from or saved to.
	/// </summary>
	public class MapLoadSaveEventArgs : EventArgs
	{
		private string _fileName;

		public MapLoadSaveEventArgs(string fileName)
		{
			this._fileName = fileName;
		}

		public string FileName { get { return this._fileName; } }
	}
}

namespace Vallerio.DataSlave.Extensibility
{
	/// <summary>
	/// Tells which add-in class is being loaded.
	/// </summary>
	public class LoadAddInEventArgs : EventArgs
	{
		private Type _type;

		public LoadAddInEventArgs(Type type)
		{
			this._type = type;
		}

		public Type Type { get { return this._type; } }
	}
}
