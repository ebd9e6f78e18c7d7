using System;
using System.Collections.Generic;
using Vallerio.DataSlave.MapBuilder;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.MapBuilder
{
    /// <summary>
    /// Ruler over one line of fixed-width text. Column breaks are kept as 1-based character
    /// positions, and position 1 is always a break.
    /// </summary>
    public class ColumnPanel : Control
    {
        #region Private Fields
        //Backing fields for some properties, and the size of
        //the current column that the mouse cursor is on.
        private Color alternateBackColor = Color.WhiteSmoke;
        private Color highlightColor = Color.FromKnownColor(KnownColor.Highlight);
        private Font fixedFont = new Font("Courier New", 8.25F);
        /// <summary>
        /// Ascending 1-based start positions of the columns. The constructor, the Columns setter
        /// and OnTextChanged all put 1 in the list, and OnClick never removes it.
        /// </summary>
        private List<int> columns = new List<int>();
        private int mouseX, mouseColumn;
        private bool highlightMouse;
        private bool shadeAlternateColumns;
        private bool drawLineBetweenColumns;
        #endregion

        #region Constructor
        //The constructor puts the control in a default state.
        public ColumnPanel()
        {
            //Do some custom painting now and
            //disable default background painting.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // Every mouse move invalidates the control, so double buffering keeps the repaint from
            // flickering.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            //Initialize all the properties.
            ResetHighlightMouse();
            ResetFont();
            ResetBackColor();
            ResetShadeAlternateColumns();
            ResetDrawLineBetweenColumns();
            //Set the default mouse fields.
            mouseX = -1;
            //Initialize column collection.
            columns.Add(1);
        }
        #endregion

        public event EventHandler ShadeAlternateColumnsChanged;
        protected void OnShadeAlternateColumnsChanged()
        {
            if (ShadeAlternateColumnsChanged != null)
                ShadeAlternateColumnsChanged(this, new EventArgs());
        }
        /// <summary>
        /// The designer uses this to decide whether to serialize the value. It matches what
        /// ResetShadeAlternateColumns sets.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool ShadeAlternateColumns
        {
            get { return shadeAlternateColumns; }
            set
            {
                if (shadeAlternateColumns != value)
                {
                    shadeAlternateColumns = value;
                    OnShadeAlternateColumnsChanged();
                }
            }
        }
        public void ResetShadeAlternateColumns()
        {
            ShadeAlternateColumns = true;
        }
        public event EventHandler DrawLineBetweenColumnsChanged;
        protected void OnDrawLineBetweenColumnsChanged()
        {
            if (DrawLineBetweenColumnsChanged != null)
                DrawLineBetweenColumnsChanged(this, new EventArgs());
        }
        [System.ComponentModel.DefaultValue(true)]
        public bool DrawLineBetweenColumns
        {
            get { return drawLineBetweenColumns; }
            set
            {
                if (drawLineBetweenColumns != value)
                {
                    drawLineBetweenColumns = value;
                    OnDrawLineBetweenColumnsChanged();
                }
            }
        }
        public void ResetDrawLineBetweenColumns()
        {
            DrawLineBetweenColumns = true;
        }
        public event EventHandler AlternateBackColorChanged;
        protected void OnAlternateBackColorChanged()
        {
            if (AlternateBackColorChanged != null)
                AlternateBackColorChanged(this, new EventArgs());
        }
        /// <summary>
        /// Matches ResetAlternateBackColor and the field's initial value.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(typeof(Color), "WhiteSmoke")]
        public Color AlternateBackColor
        {
            get { return alternateBackColor; }
            set
            {
                if (alternateBackColor != value)
                {
                    alternateBackColor = value;
                    OnAlternateBackColorChanged();
                }
            }
        }
        public void ResetAlternateBackColor()
        {
            AlternateBackColor = Color.WhiteSmoke;
        }
        public event EventHandler HighlightColorChanged;
        protected void OnHighlightColorChanged()
        {
            if (HighlightColorChanged != null)
                HighlightColorChanged(this, new EventArgs());
        }
        [System.ComponentModel.DefaultValueAttribute(typeof(KnownColor), "Highlight")]
        public Color HighlightColor
        {
            get { return highlightColor; }
            set
            {
                if (highlightColor != value)
                {
                    highlightColor = value;
                    OnHighlightColorChanged();
                }
            }
        }
        public void ResetHighlightColor()
        {
            HighlightColor = Color.FromKnownColor(System.Drawing.KnownColor.Highlight);
        }
        /// <summary>
        /// Redeclared only so the designer default becomes White, which ResetBackColor sets in the
        /// constructor.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(typeof(Color), "White")]
        public new Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }
        public void ResetBackColor()
        {
            BackColor = Color.White;
        }
        public event EventHandler HighlightMouseChanged;
        protected void OnHighlightMouseChanged()
        {
            if (HighlightMouseChanged != null)
                HighlightMouseChanged(this, new EventArgs());
        }
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool HighlightMouse
        {
            get { return highlightMouse; }
            set
            {
                if (highlightMouse != value)
                {
                    highlightMouse = value;
                }
            }
        }
        public void ResetHighlightMouse()
        {
            HighlightMouse = true;
        }
        public void ResetFont()
        {
            Font = fixedFont;
        }
        public int[] Columns
        {
            // Returns a copy, so callers cannot change the internal list without going through the
            // setter.
            get { return columns.ToArray(); }
            set
            {
                columns.Clear();
                columns.AddRange(value);
                // Guarantees position 1 is present. It is put at the front without sorting the
                // rest of the given array.
                if (!columns.Contains(1))
                    columns.Insert(0, 1);
                Invalidate();
            }
        }


        //When the font changes it should really keep pitch
        //and family in case the user requests something crazy.)
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Only the size of the requested font is kept. The family is always forced back to
            // Courier New so that every character has the same width.
            if (Font == fixedFont) return;
            fixedFont = new Font("Courier New", Font.Size);
            Font = fixedFont;
        }

        //Paint the control.
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            //Create a drawing format for the control.
            StringFormat stringAlign = StringFormat.GenericTypographic;

            //Get some column dimensions to work with.
            float charWidth = e.Graphics.MeasureString("X", Font, new PointF(0, 0), stringAlign).Width;

            //Draw the column backgrounds.
            Color alternateBackground = BackColor;

            for (int i = 0; i < columns.Count; i++)
            {
                // Column i starts at charWidth * (position - 1). For example, position 5 with
                // charWidth 7 starts at x = 28.
                RectangleF columnRect = new RectangleF(charWidth * (columns[i] - 1), 0, 0, Height);

                //Set the intial rectangle up with a width until the next column starts or end of the control.
                if (i == columns.Count - 1)
                    columnRect.Width = Width - columnRect.X;
                else
                    columnRect.Width = charWidth * (columns[i + 1] - 1) - columnRect.X;

                //We don't draw any thing if we can't even see the area we want to draw to.
                if (columnRect.IntersectsWith(e.ClipRectangle))
                {
                    //Adjust clipping now.
                    columnRect.Intersect(e.ClipRectangle);

                    if (shadeAlternateColumns)
                    {
                        //Draw the background color using the appropriate Brush.
                        using (Brush columnBackground = new SolidBrush(alternateBackground))
                            e.Graphics.FillRectangle(columnBackground, columnRect);
                    }
                    if (drawLineBetweenColumns)
                    {
                        using (Pen fineLine = new Pen(ForeColor))
                            e.Graphics.DrawLine(fineLine, columnRect.X, columnRect.Y, columnRect.X, columnRect.Bottom);
                    }
                }
                // The color flips for every column, even one outside the clip. This keeps the
                // shading of a partial repaint in step with a full one.
                if (alternateBackground == BackColor)
                    alternateBackground = AlternateBackColor;
                else
                    alternateBackground = BackColor;
            }

            //Highlight the column the mouse is tracking on.
            if (mouseX >= 0 && mouseX < Width)
            {
                //Create a rectangle to cover the column that is currently being tracked.
                mouseColumn = ((int)(mouseX / charWidth)) + 1;
                // Converts the mouse pixel to a 1-based character cell. For example, mouseX 20
                // with charWidth 7 gives (int)(20/7) + 1 = 3, with its left edge at 14.
                float mouseLeft = (mouseColumn - 1) * charWidth;
                RectangleF mouseHighlight = new RectangleF(mouseLeft, 0, charWidth, Height);

                //We don't draw any thing if we can't even see the area we want to draw to.
                if (highlightMouse && mouseHighlight.IntersectsWith(e.ClipRectangle))
                {

                    //Adjust clipping once more to cover just the tracking area.
                    mouseHighlight.Intersect(e.ClipRectangle);

                    //Draw the background color using the appropriate Brush.
                    using (Brush mouseBackground = new SolidBrush(highlightColor))
                        e.Graphics.FillRectangle(mouseBackground, mouseHighlight);
                }
            }

            //Draw the appropriate font.
            using (Brush foreColorBrush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Text, Font, foreColorBrush, 0, 0, stringAlign);
        }

        //Just keep track of mouse movement, and possibly click too.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only the x position matters, because a highlighted cell spans the full height.
            mouseX = e.X;
            Invalidate();
        }

        //Reset values
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // -1 turns off both the highlight in OnPaint and toggling in OnClick.
            mouseX = -1;
            mouseColumn = -1;
            Invalidate();
        }

        //Capture and invert column selections.
        protected override void OnClick(EventArgs e)
        {

            // mouseColumn is only computed in OnPaint, so a click uses the column from the last
            // paint. After the mouse leaves it is -1, so nothing happens. Position 1 can never be
            // toggled off.
            if (mouseColumn > 1)
            {
                //Look for column in collection and clear it out.
                int columnIndex = columns.IndexOf(mouseColumn);
                if (columnIndex > -1)
                {
                    columns.RemoveAt(columnIndex);
                }
                else //Insert it in the proper location.
                {
                    bool isInserted = false;
                    // Inserting before the first larger entry keeps the list ascending, which
                    // OnPaint relies on to get positive column widths.
                    for (int index = 0; index < columns.Count; index++)
                    {
                        if (columns[index] > mouseColumn)
                        {
                            columns.Insert(index, mouseColumn);
                            isInserted = true;
                            break;
                        }
                    }

                    // No larger entry exists, so the new break goes last to keep the order.
                    if (!isInserted) //Assume this column is at the end.
                        columns.Add(mouseColumn);
                    
                }
                //Redraw the control because of the new columns.
                Invalidate();
            }
            base.OnClick(e);
        }

        //Re-calculate the main column whenever the text changes.
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // Any change of text throws away the user's breaks and starts again with just position
            // 1.
            columns.Clear();
            columns.Add(1);

            //Create a measurment for the entire region based on text size.
            SizeF textSize;
            float charWidth;
            // A temporary Graphics is needed because this runs outside a paint, and it is disposed
            // straight after measuring.
            using (Graphics sizeGraph = CreateGraphics())
            {
                //Get tolal size first.
                textSize = sizeGraph.MeasureString(Text, Font, new PointF(0, 0), StringFormat.GenericTypographic);
                //Then get size of generic character font for width measurement. (Space computed for us.)
                charWidth = sizeGraph.MeasureString("X", Font, new PointF(0, 0), StringFormat.GenericTypographic).Width;
            }
            //Move control around based on previous measurement.
            SetBounds(0, 0, (int)textSize.Width, (int)textSize.Height, BoundsSpecified.Size);
            // The last entry is the first position past the text. For example, a text width of 140
            // with a charWidth of 7 gives 140/7 + 1 = 21.
            columns.Add((int)(textSize.Width / charWidth) + 1);
        }
    }
}
