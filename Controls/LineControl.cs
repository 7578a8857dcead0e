namespace Controls
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A one-pixel rule: the control is filled with its ForeColor, so its size sets the line. It never
	/// takes the focus.
	/// </summary>
	public class LineControl : Control
	{
		public LineControl()
		{
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using(SolidBrush brush = new SolidBrush(ForeColor))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
		}
	}
}
