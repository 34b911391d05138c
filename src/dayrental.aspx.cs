using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Text;  //required for string builder
using System.Globalization;

namespace cottrent
{
	/// <summary>
	/// Summary description for dayrental.
	/// </summary>
	public class dayrental : System.Web.UI.Page
	{
		/// <summary>
		/// One booking with its place's dsplOrder, used only for display.
		/// </summary>
		public struct MyDates
		{
			public DateTime _date;
			public string _renter;
			public long _place;
			public long _dsplOdr;
		}
		
		protected System.Web.UI.WebControls.Calendar Calendar1;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbConnection conn;
		protected System.Data.OleDb.OleDbDataReader dr;
		public System.Text.StringBuilder temp;
		public System.Collections.ArrayList placeDisplayOrder;
		public System.Collections.ArrayList myCollection;
		public System.Collections.ArrayList rentalHeaders;
		
		protected static string strConn = System.Configuration.ConfigurationSettings.AppSettings["AccessConnStr"];

		protected int sequence = 0;


		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				Calendar1.SelectedDate = Calendar1.TodaysDate;

				conn = new OleDbConnection(strConn);
			
				// No ORDER BY is needed since rows are only counted. The WHERE must match
				// GetRentalHeaders so the count equals the number of headers.
				string selectSQL = "SELECT place FROM tbl_place WHERE dsplOrder IS NOT NULL";

				try
				{
					conn.Open();

					cmd = new OleDbCommand(selectSQL, conn);
					dr = cmd.ExecuteReader();

					//determine numRentals for the season, might be change each season
					int i_counter = 0;
					while(dr.Read())
					{
						i_counter ++;
					}

					// Set only on first load, so DisplayLast counts rentalHeaders instead, which
					// every request that draws bookings reloads.
					Session["numRentals"] = i_counter;

					dr.Close();
					conn.Close();

				}
				catch
				{
					conn.Close();
				}
			}
		}


		private void Calendar1_DayRender(object sender, System.Web.UI.WebControls.DayRenderEventArgs e)
		{
			DateTime beforeDT = Calendar1.TodaysDate.AddYears(-40);
			bool pass1 = false;

			temp = new StringBuilder();
			placeDisplayOrder = new ArrayList(); //reset the arraylist so that it doesn't keep accumulating.

			// Loads once per request and is reused by every later day cell.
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

				if (e.Day.Date.ToShortDateString() == myDate._date.ToString("d"))
				{
					placeDisplayOrder.Add((int)myDate._dsplOdr); 

					temp.Append("<span style='font-family:Arial; font-weight:bold;'>");
					// Passes the zero-based display index, dsplOrder - 1.
					Display(sequence, (int)myDate._dsplOdr-1, myDate._renter);

					//sequence should be increased only when display is performed.
					sequence++;
					pass1 = true;
				}
			}//end - foreach

			
			if(pass1) //there is at least one record for the day
			{
				// Fills in the places after the last booking, e.g. 5 headers and last dsplOrder
				// 3 adds indexes 3 and 4.
				DisplayLast(sequence, (int) placeDisplayOrder[placeDisplayOrder.Count-1]); 
				temp.Append("</font>");
				temp.Append("</span>");
				e.Cell.Controls.Add(new System.Web.UI.LiteralControl(temp.ToString()));
				sequence = 0;
			}
			
		}//end -Calendar1_DayRender



		/// <summary>
		/// Writes headers from the place after the previous booking through pl, so unbooked places
		/// still show a label, and adds the HTML-encoded renter after header pl.
		/// </summary>
		private void Display(int sq, int pl, string renter)
		{		
			string textColor;
			renter = HttpUtility.HtmlEncode(renter);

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
			else if ((int)placeDisplayOrder[sq] - (int)placeDisplayOrder[sq-1] != 1 )	//there are missing place(s) btw places shown
			{ 
				// E.g. previous dsplOrder 2 and current 4 (pl 3) writes headers 2 and 3.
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
				textColor = GetTextColor((int)placeDisplayOrder[sq-1]);	
				temp.Append("<font color='" + textColor + "'>");
				temp.Append(rentalHeaders[(int)placeDisplayOrder[sq-1]]);
				temp.Append(renter);
				temp.Append("</font>");
			}
		}//end- Display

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

		private void DisplayLast(int sq, int pl)
		{
			// E.g. 5 headers and pl 3 gives 2 trailing headers.
			int dsplPlace = rentalHeaders.Count - pl;
			for (int j=0; j< dsplPlace; j++)
			{
				string textColor = GetTextColor(pl+j);	
				temp.Append("<font color='" + textColor + "'>");
				temp.Append(rentalHeaders[pl+j]);						
			}	
		}
		private void GetDBItems()
		{
			// An 81-day window centred on SelectedDate, with dates inside Access # literals, which
			// read month first whatever the server's culture.
			string strFirstDateVisible = "#" + Calendar1.SelectedDate.AddDays(-40).ToString("M/d/yyyy", CultureInfo.InvariantCulture) + "#" ;
			string strLastDateVisible = "#" + Calendar1.SelectedDate.AddDays(40).ToString("M/d/yyyy", CultureInfo.InvariantCulture) + "#" ;  

			// DayRender and Display depend on rows arriving by date and then by rising dsplOrder.
			string selectSQL = "SELECT tbl_events.ID, tbl_events.date, tbl_events.cust, tbl_events.place_ID, tbl_place.dsplOrder " +
				"FROM tbl_place INNER JOIN tbl_events ON tbl_place.ID = tbl_events.place_ID " +
				"WHERE (((tbl_events.date) BETWEEN " + strFirstDateVisible +" AND "+ strLastDateVisible +")" +
				" AND ((tbl_place.dsplOrder) Is Not Null)) ORDER BY tbl_events.date, tbl_place.dsplOrder;";
			
			conn = new OleDbConnection(strConn);
			// Made before the read, so that a failed read leaves a month without bookings, not null.
			myCollection = new ArrayList();

			try
			{
				conn.Open();

				cmd = new OleDbCommand(selectSQL, conn);
				dr = cmd.ExecuteReader();

				MyDates aDay;
				while(dr.Read())
				{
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
			this.Calendar1.DayRender += new System.Web.UI.WebControls.DayRenderEventHandler (this.Calendar1_DayRender);
			this.Calendar1.VisibleMonthChanged += new System.Web.UI.WebControls.MonthChangedEventHandler (this.Calendar1_VisibleMonthChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Calendar1_VisibleMonthChanged(object sender, System.Web.UI.WebControls.MonthChangedEventArgs e)
		{
			// GetDBItems centres on SelectedDate, so this assignment must come first.
			Calendar1.SelectedDate=e.NewDate;
			GetDBItems();
			GetRentalHeaders();
		}


	}//end--public class dayrental : System.Web.UI.Page
}//end--namespace cottrent
