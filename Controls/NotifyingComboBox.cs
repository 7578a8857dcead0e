namespace Controls
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for combobox.
	/// </summary>
	public class NotifyingComboBox : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// Distinct keys into the inherited Events list, so the two events never share a handler
		/// slot.
		/// </summary>
		static readonly object committedKey = new object();
		static readonly object cancelledKey = new object();

		protected override void WndProc(ref Message m)
		{
			int msg = m.Msg;

			// Both message ids carry the drop-down's notification in WParam; the base handler
			// still runs afterwards, so normal combo behaviour is kept.
			if ((msg == 273) || (msg == 8465))
				HandleCommand(ref m);

			base.WndProc(ref m);
		}
		private void HandleCommand(ref Message m)
		{
			// The high word of WParam is the notification code: 9 when a choice is made, 10 when
			// it is cancelled; other codes, such as 8 for any close-up, are ignored here.
			int wpHiWord = (int) m.WParam >> 16;
			switch (wpHiWord)
			{
				case 9:
					OnCommitted(EventArgs.Empty);
					break;
				case 10:
					OnCancelled(EventArgs.Empty);
					break;
			}
		}
		public event EventHandler Committed
		{
			add { Events.AddHandler(committedKey, value); }
			remove { Events.RemoveHandler(committedKey, value); }
		}

		protected virtual void OnCommitted(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[committedKey];
			if (handler != null) handler(this, e);
		}
		public event EventHandler Cancelled
		{
			add { Events.AddHandler(cancelledKey, value); }
			remove { Events.RemoveHandler(cancelledKey, value); }
		}

		protected virtual void OnCancelled(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[cancelledKey];
			if (handler != null) handler(this, e);
		}		
	}
}
