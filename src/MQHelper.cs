using System.Windows.Forms;

namespace linefrac
{
	/// <summary>
	/// Summary description for MQHelper.
	/// </summary>
	public class MQHelper : System.Windows.Forms.IMessageFilter
	{
		private bool fMouseClicked = false;


		public MQHelper()
		{
		}

		/// <summary>
		/// Pumps the pending message queue once and reports whether any left button down, up or
		/// double-click message was seen while doing so; the flag is reset first so each call
		/// stands alone.
		/// </summary>
		public bool DumpAllEvents() 
		{
			fMouseClicked = false;
			
			// The filter is attached only for the duration of DoEvents so mouse messages are
			// watched just during this pump.
			Application.AddMessageFilter(this);
			Application.DoEvents();
			Application.RemoveMessageFilter(this);
			
			return fMouseClicked;
		}

		// This is the IMessageFilter interface.
		public bool PreFilterMessage(ref Message m) 
		{
			// Range 0x201 to 0x203 covers left button down, up and double-click; the message still
			// dispatches normally.
			if ( 0x201 <= m.Msg && m.Msg <= 0x203 ) {	// Mouse_Down to Mouse_Clicked
				fMouseClicked = true;				// Dump mouse events
			}	

			// Return false to allow the message to be dispatched.
			return false;
		}
	}
}
