/*
 * Draws one Link between two map controls as a child window whose Region is the outline of an
 * arrow. SetLink looks up the source and target controls in a parent MapDesignerControl by the
 * endpoints' Guids, falling back to each endpoint's parent. It then subscribes to their Move and
 * ControlRefreshed events, so any change to either end re-runs RefreshControl. RefreshControl asks
 * each end for its link point, picks one of six path shapes depending on their relative position,
 * and sets the bounds and the region from that path. OnPaint fills the region black, or in the
 * highlight color when Selected.
 */
using System;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Vallerio.DataSlave.UI.Controls.Mapping {
	public class MapLinkControl : MapControl {
		Link _link;
		/// <summary>
		/// The controls that own the link's endpoints, resolved by SetLink. Both stay null until
		/// the link is attached inside a designer.
		/// </summary>
		MapControl _sourceControl;
		MapControl _targetControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MapLinkControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The link cannot be dragged; its position comes only from RefreshControl.
			Moveable = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
				// Detaching from both ends stops their moves and refreshes from calling into a
				// disposed link.
				if(_sourceControl != null) {
					_sourceControl.Move -= new EventHandler(_control_MoveResizeRefresh);
					_sourceControl.ControlRefreshed -= new EventHandler(_control_MoveResizeRefresh);
				}
				if(_targetControl != null) {
					_targetControl.Move -= new EventHandler(_control_MoveResizeRefresh);
					_targetControl.ControlRefreshed -= new EventHandler(_control_MoveResizeRefresh);
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		public Link Link {
			get { return _link; }
		}
		public void SetLink(Link link) {
			// Setting the same link again keeps the existing subscriptions.
			if(link == _link) return;
			if(_sourceControl != null) {
				_sourceControl.Move -= new EventHandler(_control_MoveResizeRefresh);
				_sourceControl.ControlRefreshed -= new EventHandler(_control_MoveResizeRefresh);
			}
			if(_targetControl != null) {
				_targetControl.Move -= new EventHandler(_control_MoveResizeRefresh);
				_targetControl.ControlRefreshed -= new EventHandler(_control_MoveResizeRefresh);
			}
			_sourceControl = null;
			_targetControl = null;
			_link = link;
			// The link is stored even when there is no MapDesignerControl parent. In that case the
			// ends stay null and Tag is not set, so RefreshControl does nothing until SetLink is
			// called again with a different link.
			if(Parent == null || !(Parent is MapDesignerControl) || _link == null) return;
			MapDesignerControl designer  = Parent as MapDesignerControl;
			_sourceControl = designer.FindControl(_link.Source.Guid);
			_targetControl = designer.FindControl(_link.Target.Guid);
			// When an endpoint has no control of its own, its parent's control is used.
			// GetLinkPoint is still called with the endpoint's own Guid.
			if(_sourceControl == null) {
				_sourceControl = designer.FindControl(_link.Source.Parent.Guid);
			}
			if(_targetControl == null) {
				_targetControl = designer.FindControl(_link.Target.Parent.Guid);
			}
			// If either end cannot be found, nothing is subscribed and the control keeps its
			// previous shape.
			if(_sourceControl == null || _targetControl == null) {
				return;
			}
			_sourceControl.Move +=new EventHandler(_control_MoveResizeRefresh);
			_sourceControl.ControlRefreshed += new EventHandler(_control_MoveResizeRefresh);
			_targetControl.Move +=new EventHandler(_control_MoveResizeRefresh);
			_targetControl.ControlRefreshed += new EventHandler(_control_MoveResizeRefresh);
			this.Tag = _link.Guid;
			RefreshControl();
		}

		/// <summary>
		/// Returns without changes until both ends have been resolved.
		/// </summary>
		public override void RefreshControl() {
			if(_sourceControl == null || _targetControl == null) return;
			// The source and target points determine the shape. All bounds below are computed from
			// them relative to the designer.
			Point ptSource = _sourceControl.GetLinkPoint(_link.Source.Guid);
			Point ptTarget = _targetControl.GetLinkPoint(_link.Target.Guid);
			int linkHeight = 0, linkWidth = 0, midPoint = 0;
			GraphicsPath linkPath = new GraphicsPath();
			// The horizontal clearance in pixels: links that run backwards extend 2 * 12 = 24 px
			// beyond each end, so their width grows by 48.
			int w_fixed = 12;
			// Both points at the same height.
			if(ptSource.Y == ptTarget.Y)	{ // 水平线
				// This case draws a straight bar, three pixels thick, with a 6 × 6 arrowhead at
				// the target, in a box 6 px high centered on Y. For example, a source at (100,50)
				// and a target at (180,50) give bounds (100,47,80,6), and the arrow tip lands at
				// (180,50).
				if(ptTarget.X >= ptSource.X)	{ // 从左到右
					linkWidth = ptTarget.X - ptSource.X;
					System.Drawing.Point[] pts = new System.Drawing.Point[7]{	
						new Point(0,2), new Point(linkWidth-6,2), new Point(linkWidth-6,0), new Point(linkWidth,3), new Point(linkWidth-6,6), new Point(linkWidth-6,5), new Point(0,5)
																			 };
					linkPath.AddLines(pts);
					linkPath.CloseFigure();
					SetBounds(ptSource.X, ptSource.Y-3, linkWidth, 6);
				} else {
					// The target is left of the source, so a flat bar is drawn from 24 px left of
					// the target to 24 px right of the source, with a small two-pixel tick near
					// the left end. For example, a source at (200,50) and a target at (120,50)
					// give a width of 128 and X = 96.
					linkWidth = ptSource.X - ptTarget.X + (4*w_fixed);
					System.Drawing.Point[] pts = new System.Drawing.Point[12]{	
						new Point(linkWidth,2), new Point(2*w_fixed-4, 2), new Point(2*w_fixed-4,1), new Point(2*w_fixed-6,1), new Point(2*w_fixed-6,2),
						new Point(0,2), new Point(0,5), 
						new Point(2*w_fixed-6,5), new Point(2*w_fixed-6,6), new Point(2*w_fixed-4,6), 
						new Point(2*w_fixed-4,5), new Point(linkWidth,5)
					};
					linkPath.AddLines(pts);
					linkPath.CloseFigure();
					SetBounds(ptTarget.X-2*w_fixed, ptSource.Y-3, linkWidth, 6);
				}
			} else if(ptSource.X + 2*w_fixed < ptTarget.X ){
				// The source is lower on screen than the target. For example, a source at
				// (100,200) and a target at (200,120) give width 100, height 85, midPoint 50 and
				// bounds (100,117,100,85). The arrow tip is at local (100,3), which is (200,120)
				// on screen.
				if(ptSource.Y > ptTarget.Y) { // 向上
					linkWidth = ptTarget.X - ptSource.X;
					linkHeight = ptSource.Y - ptTarget.Y + 5;
					midPoint = linkWidth/2;
					System.Drawing.Point[] pts = new System.Drawing.Point[11]{								
																			new Point(0,linkHeight-3), new Point(midPoint-1,linkHeight-3), new Point(midPoint-1,2), 
																			new Point(linkWidth-6,2), new Point(linkWidth-6,0), new Point(linkWidth,3), 
																			new Point(linkWidth-6,6), new Point(linkWidth-6,5), new Point(midPoint+2, 5), new Point(midPoint+2,linkHeight), new Point(0, linkHeight)
																			 };
					linkPath.AddLines(pts);
					linkPath.CloseFigure();
					SetBounds(ptSource.X, ptSource.Y-linkHeight+2, linkWidth, linkHeight);
				} else {
					// The downward elbow: the box starts one pixel above the source and extends 5
					// px past the vertical difference to leave room for the arrowhead.
					linkWidth = ptTarget.X - ptSource.X;
					linkHeight = ptTarget.Y - ptSource.Y + 5;
					midPoint = linkWidth/2;
					System.Drawing.Point[] pts = new System.Drawing.Point[11]{								
																			new Point(0,0), new Point(midPoint+2,0), new Point(midPoint+2,linkHeight-5), 
																			new Point(linkWidth-6,linkHeight-5), new Point(linkWidth-6,linkHeight-7), new Point(linkWidth,linkHeight-4), 
																			new Point(linkWidth-6,linkHeight-1), new Point(linkWidth-6,linkHeight-2), new Point(midPoint-1, linkHeight-2), new Point(midPoint-1,3), new Point(0, 3)
																			 };
					linkPath.AddLines(pts);
					linkPath.CloseFigure();
					SetBounds(ptSource.X, ptSource.Y-1, linkWidth, linkHeight);
				}
			} else { // 从右边过来
				if(ptSource.Y > ptTarget.Y) { // 向上
					linkWidth = ptSource.X - ptTarget.X + (4*w_fixed);
					linkHeight = ptSource.Y - ptTarget.Y + 7;
					midPoint = linkHeight/2;
					System.Drawing.Point[] pts = new System.Drawing.Point[15]{	
																				 new Point(linkWidth-2*w_fixed,linkHeight-5),  new Point(linkWidth-3,linkHeight-5), 
																				 new Point(linkWidth-3,midPoint+2), 
																				 new Point(0,midPoint+2),
																				 new Point(0,2), new Point(2*w_fixed-6,2), new Point(2*w_fixed-6,0), 
																				 new Point(2*w_fixed,3), new Point(2*w_fixed-6,6), new Point(2*w_fixed-6,5),
																				 new Point(3,5), new Point(3, midPoint-1), new Point(linkWidth,midPoint-1),
																				 new Point(linkWidth,linkHeight-2), new Point(linkWidth-2*w_fixed,linkHeight-2)
																			 };
					linkPath.AddLines(pts);
					linkPath.CloseFigure();
					// The box starts 24 px left of the target and 3 px above it, and reaches 24 px
					// past the source on the right.
					SetBounds(ptTarget.X-2*w_fixed, ptTarget.Y-3, linkWidth, linkHeight);
				}	else {
					linkWidth = ptSource.X - ptTarget.X + (4*w_fixed);
					linkHeight = ptTarget.Y - ptSource.Y + 4;
					midPoint = linkHeight/2;
					System.Drawing.Point[] pts = new System.Drawing.Point[15]{	
																				 new Point(linkWidth-2*w_fixed,0),  new Point(linkWidth,0), 
																				 new Point(linkWidth,midPoint+2), new Point(3,midPoint+2),
																				 new Point(3,linkHeight-4), new Point(2*w_fixed-6,linkHeight-4), new Point(2*w_fixed-6,linkHeight-6),
																				 new Point(2*w_fixed,linkHeight-3), new Point(2*w_fixed-6,linkHeight), new Point(2*w_fixed-6,linkHeight-1), 
																				 new Point(0,linkHeight-1), new Point(0,midPoint-1), 
																				 new Point(linkWidth-3,midPoint-1), new Point(linkWidth-3,3), new Point(linkWidth-2*w_fixed,3)
																			 };
					linkPath.AddLines(pts);
					linkPath.CloseFigure();
					// For a downward backward link, the box ends 3 px below the target's line, so
					// that its arrowhead sits at the bottom.
					SetBounds(ptTarget.X-2*w_fixed, ptTarget.Y-linkHeight+3, linkWidth, linkHeight);
				}
			}
			// Setting the Region clips the window to the path, so only the arrow shape is painted
			// or receives the mouse.
			SetShape(linkPath);
			Invalidate();
		}

		delegate void SetShapeCallback(GraphicsPath path);

		/// <summary>
		/// Re-invokes itself on the control's thread when RefreshControl runs from another thread,
		/// because the Region must be set on the thread that owns the control.
		/// </summary>
		private void SetShape(GraphicsPath path) {
			if (this.InvokeRequired) {
				SetShapeCallback d = new SetShapeCallback(SetShape);
				this.Invoke(d, new object[] { path });
			} else {
				this.Region = new Region(path);
			}
		}
		private void _control_MoveResizeRefresh(object sender, System.EventArgs e) {
			RefreshControl();
		}
		protected override void OnPaint(PaintEventArgs e)	{
			// Before the first successful refresh there is no Region, and only the base painting
			// runs.
			if(this.Region == null) { base.OnPaint(e); return; }
			if(Selected) {
				using(SolidBrush pathBrush = new SolidBrush(Theme.Highlight)) {
					e.Graphics.FillRegion(pathBrush, this.Region);
				}
			} else {
				using(SolidBrush pathBrush = new SolidBrush(Color.Black)) {
					e.Graphics.FillRegion(pathBrush, this.Region);
				}
			}
			base.OnPaint(e);
		}

		/// <summary>
		/// Left empty so that no rectangular border is drawn around the shaped link.
		/// </summary>
		protected override void DrawBorder(Graphics g, Rectangle rectRender) {
		}
	}
}
