/*
 * Draws a month calendar whose day cells list each place with its booking, lists a picked day's
 * bookings as links, and lets one booking be edited or deleted when the page is opened with ?ID=.
 * Bookings within 40 days either side of Calendar1.SelectedDate go into myCollection and place
 * abbreviations into rentalHeaders. The edit, delete and month-change handlers load both lists,
 * and so does the first DayRender of a request if nothing has yet. DayRender then builds each
 * cell's HTML in temp through Display and DisplayLast. ddlPlace, placeID and rentalHeaders all
 * come from tbl_place rows with a non-null dsplOrder sorted by it, so one index serves all three,
 * and a booking's header index is its dsplOrder minus one. The booking being edited is carried
 * between postbacks in ViewState["querystrID"].
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Text;
using System.Globalization;

namespace cottrent
{
	/// <summary>
	/// Summary description for EditDel.
	/// </summary>
	public class EditDel : System.Web.UI.Page
	{
		/// <summary>
		/// One booking row. _place holds tbl_events.place_ID, which IsAvailable compares with a
		/// place ID, and _dsplOdr holds the place's 1-based dsplOrder, which DayRender turns into a
		/// rentalHeaders index.
		/// </summary>
		public struct MyDates
		{
			public int _ID;
			public DateTime _date;
			public string _renter;
			public long _place;
			public long _dsplOdr;
		}

		protected System.Web.UI.WebControls.Calendar Calendar1;
		protected System.Web.UI.WebControls.DropDownList ddlPlace;
		protected System.Web.UI.WebControls.Button cmdEdit;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbConnection conn;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected System.Web.UI.WebControls.TextBox txtRenter;
		/// <summary>
		/// Holds bookings in the current 81-day window. It is null at the start of each request
		/// until GetDBItems runs, and DayRender and IsAvailable load it when they find it null.
		/// </summary>
		public System.Collections.ArrayList myCollection;
		/// <summary>
		/// Holds one "&lt;br&gt;abbre: " string per place in dsplOrder order, so index i belongs to
		/// dsplOrder i+1.
		/// </summary>
		public System.Collections.ArrayList rentalHeaders;
		/// <summary>
		/// Holds the 1-based dsplOrder of each booking drawn so far in the current day cell,
		/// indexed by sequence, and is rebuilt for every cell.
		/// </summary>
		public System.Collections.ArrayList placeDisplayOrder;
		/// <summary>
		/// Holds place IDs in the same order as ddlPlace's items, so ddlPlace.SelectedIndex picks
		/// the matching ID.
		/// </summary>
		public System.Collections.ArrayList placeID;
		public StringBuilder temp;

		protected static string strConn = System.Configuration.ConfigurationSettings.AppSettings["AccessConnStr"];

		protected System.Web.UI.HtmlControls.HtmlGenericControl daydetail;
		protected System.Web.UI.HtmlControls.HtmlGenericControl selectedday;
		protected System.Web.UI.HtmlControls.HtmlGenericControl daydetail_render;
		protected System.Web.UI.WebControls.Calendar EditCalendar;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Button cmdDel;
		protected System.Web.UI.WebControls.Label lblMsg;

		/// <summary>
		/// Position of the next booking within the current day cell, reset to 0 after each cell
		/// that had bookings.
		/// </summary>
		protected int sequence = 0;

		protected int lineHeight = 1;  //height to go down each time when display extra line,  lineHeight = 0.2 + height of label
		protected int EditPgXtraTopMargin = 5; //(height of everything above the calendar) + text box + area for buttons + EditPg Xtra.


		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on postbacks too, because a new page instance starts with empty fields and
			// cmdEdit_Click needs placeID.
			GetListOfplaceID();
			if (!Page.IsPostBack)
			{   
				Calendar1.SelectedDate=Calendar1.TodaysDate;
				Calendar1.Attributes.Add("style", " POSITION: absolute; TOP: 8px");
				
				conn = new OleDbConnection(strConn);
			
				string selectSQL = "SELECT place FROM tbl_place WHERE dsplOrder IS NOT NULL ORDER BY dsplOrder";

				try
				{
					conn.Open();

					cmd = new OleDbCommand(selectSQL, conn);
					dr = cmd.ExecuteReader();
					int i_counter = 0;
					while(dr.Read())
					{
        				ddlPlace.Items.Add(dr.GetString(0));	

						i_counter ++;					
					}
					// Set only on first load, so DisplayLast counts rentalHeaders instead.
					Session["numRentals"] = i_counter;
                
					dr.Close();
					conn.Close();

				}
				catch
				{
					conn.Close();
				}

				Bind();
			}
		}


		private void Bind()
		{
			if (Request.QueryString["ID"] != null)			
			{
				// cmdEdit_Click and cmdDel_Click read the booking ID from this page's view state, so a
				// booking opened in another window does not take its place.
				ViewState["querystrID"] = int.Parse(Request.QueryString["ID"]);

				// Moves Calendar1 below the edit controls and turns off day selection on it, so
				// the booking's date is changed only through EditCalendar.
				Calendar1.Attributes.Add("style", " POSITION: absolute; TOP: 224px");
		
				Calendar1.SelectionMode = System.Web.UI.WebControls.CalendarSelectionMode.None;   
				EditCalendar.Visible=true;
				ddlPlace.Visible=true;
				txtRenter.Visible=true;
				cmdEdit.Visible=true;
				cmdDel.Visible=true;

				conn = new OleDbConnection(strConn);
				
				try
				{
					conn.Open();

					string selectSQL = "SELECT tbl_events.ID, [date], cust, place_ID, dsplOrder FROM tbl_events INNER JOIN tbl_place ON tbl_events.place_ID = tbl_place.ID WHERE tbl_events.ID = " + ViewState["querystrID"];

					cmd = new OleDbCommand(selectSQL, conn);
					dr = cmd.ExecuteReader();
					dr.Read();
					txtRenter.Text =dr["cust"].ToString();
					// The dropdown index is dsplOrder minus one, which matches only while
					// dsplOrder values run 1, 2, 3 without gaps; e.g. dsplOrder 3 selects index 2.
					ddlPlace.SelectedIndex = (int) dr["dsplOrder"] -1 ;

					EditCalendar.VisibleDate=(DateTime) dr["date"];
					EditCalendar.SelectedDate=(DateTime) dr["date"];

					// Centring Calendar1 on the booking also centres the window that GetDBItems
					// loads for its render.
					Calendar1.VisibleDate =(DateTime) dr["date"];
					Calendar1.SelectedDate=(DateTime) dr["date"];

					dr.Close();
					conn.Close();
				}
				catch
				{
					conn.Close();
				}

			}

		}

		private void GetDBItems()
		{
			// The window is 81 days centred on SelectedDate. The dates are written month first inside
			// Access # literals, the order Access reads whatever the server's culture.
			string strFirstDateVisible = "#" + Calendar1.SelectedDate.AddDays(-40).ToString("M/d/yyyy", CultureInfo.InvariantCulture) + "#" ;
			string strLastDateVisible = "#" + Calendar1.SelectedDate.AddDays(40).ToString("M/d/yyyy", CultureInfo.InvariantCulture) + "#" ;  

			string selectSQL = "SELECT tbl_events.ID, tbl_events.date, tbl_events.cust, tbl_events.place_ID, tbl_place.dsplOrder " +
								"FROM tbl_place INNER JOIN tbl_events ON tbl_place.ID = tbl_events.place_ID " +
								"WHERE (((tbl_events.date) BETWEEN " + strFirstDateVisible +" AND "+ strLastDateVisible +")" +
								" AND ((tbl_place.dsplOrder) Is Not Null)) ORDER BY tbl_events.date, tbl_place.dsplOrder;";

			conn = new OleDbConnection(strConn);

			try
			{
				conn.Open();

				cmd = new OleDbCommand(selectSQL, conn);
				dr = cmd.ExecuteReader();

				// Created only once the reader is open; if Open or ExecuteReader throws,
				// myCollection is left as it was.
				myCollection = new ArrayList();

				MyDates aDay;
				while(dr.Read())
				{
					// The (int) unboxing casts need 32-bit integer columns; any other type throws,
					// and the catch ends the load with the rows read so far.
					aDay._ID=(int)dr["ID"];
					aDay._date = (DateTime) dr["date"];
					aDay._renter = dr["cust"].ToString();
					aDay._place = (int) dr["place_ID"];
					aDay._dsplOdr = (int) dr["dsplOrder"];

					myCollection.Add(aDay);
				}

				dr.Close();
				conn.Close();
			}
			catch
			{
				conn.Close();
			}
		}

		private void GetRentalHeaders()
		{
			string selectSQL = "SELECT abbre FROM tbl_place WHERE dsplOrder IS NOT NULL ORDER BY dsplOrder";

			conn = new OleDbConnection(strConn);

			try
			{
				conn.Open();

				cmd = new OleDbCommand(selectSQL, conn);
				dr = cmd.ExecuteReader();

				rentalHeaders = new ArrayList();

				while(dr.Read())
				{
					rentalHeaders.Add("<br>" + dr["abbre"].ToString()+ ": ");
				}

				dr.Close();
				conn.Close();
			}
			catch
			{
				conn.Close();
			}
		}




		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.cmdDel.Click += new System.EventHandler(this.cmdDel_Click);
			this.Calendar1.DayRender += new System.Web.UI.WebControls.DayRenderEventHandler (this.Calendar1_DayRender);
			this.Calendar1.VisibleMonthChanged += new System.Web.UI.WebControls.MonthChangedEventHandler (this.Calendar1_VisibleMonthChanged);
			this.Calendar1.SelectionChanged += new System.EventHandler(this.Calendar1_SelectionChanged);
			this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Runs once per visible day cell. Each call scans all of myCollection, writes the bookings
		/// whose date matches the cell, and adds nothing to a cell with no bookings.
		/// </summary>
		private void Calendar1_DayRender(object sender, System.Web.UI.WebControls.DayRenderEventArgs e)
		{
			DateTime beforeDT = Calendar1.TodaysDate.AddYears(-40);
			bool pass1 = false;

			temp=new StringBuilder();
			placeDisplayOrder = new ArrayList(); //reset the arraylist so that it doesn't keep accumulating.
			if (myCollection==null)
			{
				GetDBItems();
				GetRentalHeaders();
			}

			foreach(MyDates myDate in myCollection)
			{
				if (beforeDT.CompareTo(myDate._date)==0)
				{
					if(pass1) return; //indicates DataBase has 2 or more recs of the same pl/date 
					beforeDT=myDate._date;
				}

				// Dates are matched on their short-date text, so times are ignored. myCollection
				// is sorted by date, then dsplOrder, so a day's bookings arrive in place order,
				// which Display relies on.
				if (e.Day.Date.ToShortDateString() == myDate._date.ToString("d"))
				{
					placeDisplayOrder.Add((int)myDate._dsplOdr); 

					temp.Append("<span style='font-family:Arial; font-weight:bold;font-size:12px;'>");

					Display(sequence, (int)myDate._dsplOdr-1, myDate._renter);

					sequence++;
					pass1 = true;
				}

			}//end foreach

			
			if(pass1) //there is at least one record for the day
			{
				// Adds headers for the places after the last booking so every place line appears.
				// E.g. 5 headers and last dsplOrder 3 gives indexes 3 and 4.
				DisplayLast(sequence, (int) placeDisplayOrder[placeDisplayOrder.Count-1]); 
				temp.Append("</font>");
				temp.Append("</span>");
				e.Cell.Controls.Add(new System.Web.UI.LiteralControl(temp.ToString()));
				sequence = 0;
			}
			
		}//end -Calendar1_DayRender

		/// <summary>
		/// Writes the headers from just after the previous booking up to this one, putting the
		/// renter on this booking's header so empty places in between still show. E.g. with
		/// bookings at dsplOrder 1 and 4, the first call (sq 0, pl 0) writes header 0 with its
		/// renter; the second (sq 1, pl 3) starts at placeDisplayOrder[0] = 1 and writes headers 1,
		/// 2 and 3, with the renter on 3.
		/// </summary>
		private void Display(int sq, int pl, string renter)
		{		
			string textColor;
			renter = HttpUtility.HtmlEncode(renter);

			// For the day's first booking, every header from index 0 down to pl is written, since
			// none has been written yet.
			if (sq == 0)//First record in sequence
			{
				for (int i = sq; i <= pl ; i++)
				{
					textColor = GetTextColor(i);	
					temp.Append("<font color='" + textColor + "'>");
					temp.Append(rentalHeaders[i]);
					if (i == pl) temp.Append(renter);
					temp.Append("</font>");
				}
			}
			else if ((int)placeDisplayOrder[sq] - (int)placeDisplayOrder[sq-1] != 1)
			//there are missing place(s) btw places shown
			{ 
				for (int i = (int)placeDisplayOrder[sq-1]; i <= pl; i++)
				{
					textColor = GetTextColor(i);	
					temp.Append("<font color='" + textColor + "'>");
					temp.Append(rentalHeaders[i]);
					if (i == pl) temp.Append(renter);
					temp.Append("</font>");
				}
			}
			else // sq >0 , places listed continuously
			{
				// Here placeDisplayOrder[sq-1], the previous 1-based order, equals this booking's
				// zero-based index pl.
				textColor = GetTextColor((int)placeDisplayOrder[sq-1]);	
				temp.Append("<font color='" + textColor + "'>");
				temp.Append(rentalHeaders[(int)placeDisplayOrder[sq-1]]);
				temp.Append(renter);
				temp.Append("</font>");
			}
		}//end- Display

		/// <summary>
		/// Maps a zero-based place index to a font colour; indexes 0 to 5 each have their own
		/// colour and any other index gets the default.
		/// </summary>
		private string GetTextColor(int ii)
		{
			switch (ii)
			{
				case 0:  
					return "#0000FF";                     
  
				case 1:
					return "#FF0000" ;   
  
				case 2:
					return "#DA70D6"; 
  
				case 3:   
					return "#228B22";   
  
				case 4:   
					return "#FF7F24"; 
  
				case 5:   
					return "#B8860B"; 
  
				default: return "Light Grey"; //to use when standardize to 6 cottages
			}		

		}//end--GetTextColor

		/// <summary>
		/// pl is the last booking's 1-based dsplOrder, which is the zero-based index of the next
		/// place. If that booking is on the last place, dsplPlace is 0 and nothing is added.
		/// </summary>
		private void DisplayLast(int sq, int pl)
		{
			int dsplPlace = rentalHeaders.Count - pl;
			for (int j=0; j< dsplPlace; j++)
			{
				string textColor = GetTextColor(pl+j);	
				temp.Append("<font color='" + textColor + "'>");
				temp.Append(rentalHeaders[pl+j]);						
			}	
		}
		
		
		/// <summary>
		/// Lists the picked date's bookings as links that reopen this page with the booking's ID.
		/// That request is not a postback, so Page_Load calls Bind and the page opens in edit mode.
		/// </summary>
		private void Calendar1_SelectionChanged(object sender, System.EventArgs e)
		{
			string tempText = "";
			lblMsg.Text = "";

			string rentalDate = "#" + Calendar1.SelectedDate.ToString("M/d/yyyy", CultureInfo.InvariantCulture) + "#";
			
			// Unlike the day cells, this list has no dsplOrder filter and is sorted by place ID.
			string selectSQL = "SELECT tbl_events.ID, tbl_events.date, tbl_events.cust, tbl_place.place FROM tbl_events INNER JOIN tbl_place ON tbl_events.place_ID = tbl_place.ID WHERE [date] = " + rentalDate + " ORDER BY tbl_place.ID";

			conn = new OleDbConnection(strConn);
			
			try
			{
				conn.Open();

				cmd = new OleDbCommand(selectSQL, conn);
				dr = cmd.ExecuteReader();

				int numlines =0; //for number lines generated in the table
				// With no bookings, the detail panel and the calendar's position are left
				// unchanged.
				if (dr.HasRows)
				{
					while(dr.Read())
					{
						tempText = tempText + "<a href='EditDel.aspx?ID=" + dr["ID"] + "'>" + HttpUtility.HtmlEncode(dr["place"].ToString()) +": " + HttpUtility.HtmlEncode(dr["cust"].ToString()) + "</a><br>";
						numlines++;
					}

					daydetail.Visible=true;
					daydetail_render.InnerHtml = tempText;
					selectedday.InnerHtml = Calendar1.SelectedDate.ToString("MMM d, yyyy");				

					// Pushes the calendar down one line per listed booking so that it sits below
					// the list.
					Calendar1.Attributes.Add("style", calendarPos(numlines));	

				}
				dr.Close();
				conn.Close();
			}
			catch
			{
				conn.Close();
			}
		}

		private void cmdEdit_Click(object sender, System.EventArgs e)
		{
			if (Page.IsValid)
			{
			int plceID=  (int)placeID[ddlPlace.SelectedIndex];
			string updateSQL   = "UPDATE tbl_events" + 
				" SET [date] = ?, cust = ?, place_ID = ? WHERE ID = ?";

			conn = new OleDbConnection(strConn);

			try
			{
				// Checks only myCollection, which covers bookings within 40 days of
				// Calendar1.SelectedDate, so that is moved to the new date first. The booking being
				// edited is skipped, so saving it unchanged passes.
				Calendar1.SelectedDate=EditCalendar.SelectedDate;
				if (IsAvailable(EditCalendar.SelectedDate, plceID, (int)ViewState["querystrID"]))
				{
					conn.Open();

					cmd = new OleDbCommand(updateSQL, conn);
					cmd.Parameters.Add("date", OleDbType.Date).Value = EditCalendar.SelectedDate;
					cmd.Parameters.Add("cust", OleDbType.VarWChar).Value = txtRenter.Text;
					cmd.Parameters.Add("place_ID", OleDbType.Integer).Value = plceID;
					cmd.Parameters.Add("ID", OleDbType.Integer).Value = ViewState["querystrID"];
					cmd.ExecuteNonQuery();

					conn.Close();
				}

					// Shows the message IsAvailable set, whether the update ran or the slot was
					// taken.
					lblMsg.Visible=true;
				}
				catch
				{
					conn.Close();
				}

			// Returns to calendar mode: Calendar1 moves back up, day selection is turned back on
			// and the edit controls are hidden.
			Calendar1.Attributes.Add("style", " POSITION: absolute; TOP: 24px");
			Calendar1.SelectedDate=EditCalendar.SelectedDate.AddDays(-1);
			Calendar1.SelectionMode = System.Web.UI.WebControls.CalendarSelectionMode.Day;   
			
			EditCalendar.Visible=false;
			ddlPlace.Visible=false;
			txtRenter.Visible=false;
			cmdEdit.Visible=false;
			cmdDel.Visible=false;	

			// Reloads the window around the new SelectedDate, so the render after this handler
			// shows the change.
			GetDBItems();
			GetRentalHeaders();

			}//endif -page valid
		}

		/// <summary>
		/// Checks only against myCollection, skipping the row whose ID is id. It also sets lblMsg,
		/// so "Record updated." is set before the UPDATE runs.
		/// </summary>
		private bool IsAvailable(DateTime date, int place ,int id)
		{
			bool flag = true;
			// This approch is to use myCollection prepared for calendar Render
			if (myCollection == null)
				GetDBItems();

			foreach(MyDates myDate in myCollection)
			{
				// _place holds place_ID, so this compares place IDs, not display order.
				if ((id != myDate._ID) && (myDate._date == date) && (myDate._place == place))
				{
					flag = false;
				}
			}

			if (!flag)
			{
				lblMsg.Text = "<span style='font-family:Arial; font-weight:bold;font-size:16px; color:red;'>This date and cottage is already booked.</span>";
				return false;
			}

		
			lblMsg.Text = "<span style='font-family:Arial; font-weight:bold;font-size:16px; color:green;'>Record updated.</span>";
			return true;
		}//end--private bool IsAvailable

		private void cmdDel_Click(object sender, System.EventArgs e)
		{
			if (Page.IsValid)
			{
			conn = new OleDbConnection();
			conn.ConnectionString = strConn;

			// The ID comes from the view state that Bind filled when the page was opened with
			// ?ID=.
			string  deleteSQL  = "DELETE * FROM tbl_events WHERE ID = " +ViewState["querystrID"];

			try
			{							
				conn.Open();

				cmd = new OleDbCommand(deleteSQL, conn);
				cmd.ExecuteNonQuery();

				conn.Close();
				lblMsg.Visible=true;
				lblMsg.Text = "<span style='font-family:Arial; font-weight:bold;font-size:16px; color:red;'>Record deleted.</span>";
			}
			catch
			{
				conn.Close();
			}

			Calendar1.Attributes.Add("style", " POSITION: absolute; TOP: 24px");
			// Steps the selected date back one day from where Calendar1 was; GetDBItems below
			// centres its window on that date.
			Calendar1.SelectedDate=Calendar1.SelectedDate.AddDays(-1);
			Calendar1.SelectionMode = System.Web.UI.WebControls.CalendarSelectionMode.Day;   
			
			EditCalendar.Visible=false;
			ddlPlace.Visible=false;
			txtRenter.Visible=false;
			cmdEdit.Visible=false;
			cmdDel.Visible=false;	
			
			GetDBItems();
			GetRentalHeaders();

			}//endif -page valid
		}

		/// <summary>
		/// Returns a top offset in em of EditPgXtraTopMargin plus lineHeight per line; e.g. 3
		/// bookings give 5 + 1 × 3 = 8, so "TOP: 8em".
		/// </summary>
		private string calendarPos(int numlines)
			{
				int topEm = EditPgXtraTopMargin + (lineHeight * numlines);
		
				return " POSITION: absolute; TOP: " + topEm.ToString() + "em";
			}

		/// <summary>
		/// Making e.NewDate the selected date centres GetDBItems's 81-day window on the newly shown
		/// month. Loading both lists here means DayRender finds them already set.
		/// </summary>
		private void Calendar1_VisibleMonthChanged(object sender, System.Web.UI.WebControls.MonthChangedEventArgs e)
		{
			lblMsg.Text="";

			Calendar1.SelectedDate=e.NewDate;
			GetDBItems();
			GetRentalHeaders();
		}


		private void GetListOfplaceID()
		{
			// Rebuilt from scratch on each call, so changes to tbl_place show up on the next
			// request.
			placeID = new System.Collections.ArrayList();

			string selectSQL = "SELECT ID FROM tbl_place WHERE dsplOrder IS NOT NULL ORDER BY dsplOrder";

			conn = new OleDbConnection(strConn);

			try
			{
				conn.Open();

				cmd = new OleDbCommand(selectSQL, conn);
				dr = cmd.ExecuteReader();

				while(dr.Read())
				{
					placeID.Add(dr["ID"] );
				}

				dr.Close();
				conn.Close();

			}
			catch
			{
				conn.Close();
			}
		}


	}//endof--public class EditDel : System.Web.UI.Page
}//endof--namespace cottrent
