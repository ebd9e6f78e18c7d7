using System;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using System.ComponentModel;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	//represents a collection of MapControl objects

	public class MapControlSelection : CollectionWithEvents
	{
		//-----------------------------------
		//Private Variables
		//-----------------------------------

		private MapDesignerControl _container;					//reference to the MapDesignerControl
		private MoveResizeFrame _masterFrame;				//reference to the MoveResizeFrame on the MapDesignerControl of the master/lead MapControl
		private MapControl _masterControl;				//reference to the MapControl that is set as the master/lead control

		public MapControlSelection()
		{
			_container = null;
			_masterControl = null;
		}

		public MapControlSelection(MapDesignerControl container)
		{
			_container = container;
		}

		/// <summary>
		/// The MapDesignerControl that the MapControls are in
		/// </summary>
		public MapDesignerControl Container
		{
			get
			{
				return _container;
			}
			set
			{
				if(_container != value)
				{
					this.Clear();
					_container = value;
				}
			}
		}

		/// <summary>
		/// Retrieves the MapControl at the specified index in the list
		/// </summary>
		public MapControl this[int index]
		{
			get
			{
				return this.List[index] as MapControl;
			}
		}

		/// <summary>
		/// Retrieves the master MapControl in the selection
		/// </summary>
		public MapControl MasterControl
		{
			get
			{
				return _masterControl;
			}
		}

		//--------------------------------
		//Public Methods
		//--------------------------------
		/// <summary>
		/// Adds the specified MapControl to the collection
		/// </summary>
		public void Add(MapControl value)
		{
			// Without a container nothing is selected. A control already in the selection is
			// ignored.
			if(_container != null && !this.Contains(value))
			{
				// Controls that cannot move are still selected but get no frame.
				if(value.Moveable)
				{
					MoveResizeFrame frame = new MoveResizeFrame();					
					frame.ResizePoints = ResizePoints.None;					
					_container.Controls.Add(frame);
					frame.BringToFront();
					frame.Control = value;					

					// Every frame reports to the container, so dragging any frame moves the whole
					// selection.
					frame.MoveStart += new EventHandler(frame_MoveStart);
					frame.Moved += new MoveEventHandler(frame_Moved);
					frame.MoveComplete += new EventHandler(frame_MoveComplete);

					// A frame is made the lead only when the selection already holds a control.
					// The newest movable control then takes the lead, and every other frame loses
					// the flag.
					if(this.Count > 0)
					{
						for(int f = 0; f < _container.Controls.Count; f++)
						{
							if(_container.Controls[f] is MoveResizeFrame)
								(_container.Controls[f] as MoveResizeFrame).MasterFrame = false;
						}

						frame.MasterFrame = true;
						_masterFrame = frame;						
						_masterControl = value;
					}
				}

				value.Selected = true;
				this.List.Add(value);
			}
		}

		/// <summary>
		/// Removes the specified MapControl from the collection
		/// </summary>
		public void Remove(MapControl value)
		{
			bool setNew = false;
			if(this.Contains(value))
			{
				value.Selected = false;
				this.List.Remove(value);
				if(_container != null)
				{
					//remove the MoveResizeFrame from the MapDesignerControl
					MoveResizeFrame mrf;
					foreach(Control ctl in _container.Controls)
					{
						if(ctl is MoveResizeFrame)
						{
							mrf = ctl as MoveResizeFrame;
							if(mrf.Control == value)
							{
								mrf.Control = null;

								if(_masterFrame == mrf)
								{
									_masterFrame = null;
									_masterControl = null;
									setNew = true;
								}

								mrf.Dispose();
								// Dispose removes the frame from the Controls collection being
								// enumerated, so the loop must stop here. Each control has at most
								// one frame because Add ignores duplicates.
								break;
							}
						}
					}

					// An empty selection has no lead, so no new lead is picked.
					if(this.Count == 0)
					{
						_masterControl = null;
						return;
					}

					if(setNew)
					{
						int frameCount = 0;
						// The disposed frame is already gone from Controls, so only remaining
						// frames are counted. The lead passes to the second frame in the
						// container's control order.
						foreach(Control ctl in _container.Controls)
						{
							if(ctl is MoveResizeFrame)
							{
								frameCount++;
								if(frameCount > 1)
								{
									_masterFrame = ctl as MoveResizeFrame;
									_masterControl = (ctl as MoveResizeFrame).Control as MapControl;
									(ctl as MoveResizeFrame).MasterFrame = true;
									break;
								}
							}
						}
					}
				}
			}
		}

		//--------------------------------
		//Overriden Collection Events
		//--------------------------------
		/// <summary>
		/// Set the selected state of all controls in the selection to False and related cleanup
		/// </summary>
		protected override void OnClear()
		{
			_masterFrame = null;
			_masterControl = null;

			//unselect all controls
			foreach(MapControl ctl in this)
			{
				ctl.Selected = false;
			}

			//cleanup remaining frames
			if(_container != null)
			{
				// Runs backwards because each Dispose removes a frame from Controls, and a forward
				// index would then skip the next one.
				for(int f = _container.Controls.Count - 1; f >= 0; f--)
				{
					if(_container.Controls[f] is MoveResizeFrame)
					{
						_container.Controls[f].Dispose();
					}
				}
			}

			base.OnClear();
		}

		//--------------------------------
		//Private Events
		//--------------------------------
		/// <summary>
		/// Called when a MoveResizeFrame begins moving
		/// </summary>
		private void frame_MoveStart(object sender, EventArgs e)
		{
			if(_container == null)
				return;

			_container.MoveBegin();
		}

		/// <summary>
		/// Called when a MoveResizeFrame has been moved
		/// </summary>
		private void frame_Moved(object sender, MoveEventArgs me)
		{
			if(_container == null)
				return;

			_container.MoveUpdate(me.Vector);
		}

		/// <summary>
		/// Called when a MoveResizeFrame has completed moving
		/// </summary>
		private void frame_MoveComplete(object sender, EventArgs e)
		{
			if(_container == null)
				return;

			_container.MoveEnd();
		}
	}
}
