using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// Carries the value of a source parameter to a target parameter when the map executes.
	/// </summary>
	public class Link : MapObject
	{
		// Private variables
		private SourceParameter _source;
		private TargetParameter _target;

		// Construction
		public Link(SourceParameter source, TargetParameter target)
		{
			this._source = source;
			this._target = target;
		}

		// Public properties
		public SourceParameter Source { get { return this._source; } }
		public TargetParameter Target { get { return this._target; } }
	}

	/// <summary>
	/// The links of a map. Adding or removing a link updates both ends, and a function that allows
	/// multiple inputs or outputs gets a new free one once its last one is linked.
	/// </summary>
	public class Links : MapObjects<Link>
	{
		// Construction
		public Links(Map map) : base(map)
		{
		}

		// Public methods
		/// <summary>
		/// A new link, not yet added.
		/// </summary>
		public Link Create(SourceParameter source, TargetParameter target)
		{
			return new Link(source, target);
		}

		// Collection overrides
		protected override void OnInsertComplete(int index, object value)
		{
			Link link = (Link)value;
			link.Source.AddLink(1);
			link.Target.AddLink(1);
			if (link.Source.Parent is Function)
				((Function)link.Source.Parent).AddFreeParameters();
			if (link.Target.Parent is Function)
				((Function)link.Target.Parent).AddFreeParameters();
			base.OnInsertComplete(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((Link)value).Source.AddLink(-1);
			((Link)value).Target.AddLink(-1);
			base.OnRemoveComplete(index, value);
		}

		protected override void OnClear()
		{
			foreach (Link link in this.List)
			{
				link.Source.AddLink(-1);
				link.Target.AddLink(-1);
			}
		}
	}
}
