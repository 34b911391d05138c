using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Globalization;
using System.Data.OleDb;
//added:
using System.Web.Security;


namespace cottrent
{
	/// <summary>
	/// Summary description for Add.
	/// </summary>
	public class Add : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.DropDownList lstPlace;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Button cmdSubmit;
		protected System.Web.UI.WebControls.Calendar Calendar1;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbConnection conn;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Label lblMsg;

		protected static string strConn = System.Configuration.ConfigurationSettings.AppSettings["AccessConnStr"];
		
		/// <summary>
		/// Place IDs in the same order as the lstPlace items, so a list index maps straight to an
		/// ID. It is rebuilt on every request.
		/// </summary>
		public ArrayList listofplace_ID;

	
		private void Page_Load(object sender, System.EventArgs e)
		{
			lblMsg.Text="";

			// Runs on postbacks too, because listofplace_ID is not kept between requests and
			// cmdSubmit_Click indexes into it.
			GetListOfplaceID();
		
			if (!IsPostBack)
			{
				// Must keep the same WHERE and ORDER BY as GetListOfplaceID, or list positions
				// stop matching the IDs in listofplace_ID.
				string selectSQL = "SELECT ID, place, dsplOrder FROM tbl_place WHERE dsplOrder IS NOT NULL ORDER BY dsplOrder";

				conn = new OleDbConnection(strConn);
				try
				{
					conn.Open();

					cmd = new OleDbCommand(selectSQL, conn);
					dr = cmd.ExecuteReader();
					while(dr.Read())
					{
						lstPlace.Items.Add(dr["place"].ToString());
					}
					dr.Close();

					conn.Close();

					Calendar1.SelectedDate=Calendar1.TodaysDate;
				}
				catch
				{
					conn.Close();
				}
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
			this.cmdSubmit.Click += new System.EventHandler(this.cmdSubmit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void cmdSubmit_Click(object sender, System.EventArgs e)
		{
			if (Page.IsValid)
			{
			// Takes the ID at the selected position, which relies on both place queries returning
			// rows in the same order.
			int plceID=  (int)listofplace_ID[lstPlace.SelectedIndex];

			//if place~date is available, then add the event.
			if (IsAvailable(Calendar1.SelectedDate,plceID))
			{
				string insertSQL   = "INSERT INTO tbl_events([date], cust, place_ID) VALUES (?, ?, ?)";

				conn = new OleDbConnection(strConn);
				try
				{
					conn.Open();

					cmd = new OleDbCommand(insertSQL, conn);
					// OleDb binds parameters by position, so the Add calls must follow the order
					// of the ? marks in insertSQL.
					cmd.Parameters.Add("date", OleDbType.Date).Value = Calendar1.SelectedDate;
					cmd.Parameters.Add("cust", OleDbType.VarWChar).Value = TextBox1.Text;
					cmd.Parameters.Add("place_ID", OleDbType.Integer).Value = plceID;
					cmd.ExecuteNonQuery();

					conn.Close();
				}
				catch
				{
					conn.Close();
					lblMsg.Text = "Record not added.";
				}
			}

			}//endif -page valid
			}
		

		
		/// <summary>
		/// Reads every booking and returns false if any row has this date and place. It also sets
		/// lblMsg, including "Record added." before the insert runs. If the read throws, it returns
		/// false, as the day could not be checked.
		/// </summary>
		private bool IsAvailable(DateTime date, long place)
		{
			bool flag = true;

			conn = new OleDbConnection();
			conn.ConnectionString = strConn;

			string selectSQL = "SELECT [date], place_ID FROM tbl_events";

			try
			{
				conn.Open();

				cmd = new OleDbCommand(selectSQL, conn);
				cmd.CommandType=System.Data.CommandType.Text;

				dr = cmd.ExecuteReader();

				while (dr.Read()==true)
				{
					// Exact DateTime equality, so a stored time of day other than midnight will
					// not match a calendar date.
					if ((dr.GetDateTime(0) == date)
						&&(dr["place_ID"].ToString() == place.ToString()))
					{
						flag = false;
					}
				}

				dr.Close();

				conn.Close();

			}
			catch
			{
				conn.Close();
				lblMsg.Text = "Bookings could not be read. Record not added.";
				return false;
			}

			if (!flag)
			{
				lblMsg.Text = "This date is already booked. Use edit.";
				return false;
			}

			lblMsg.Text = "Record added.";
			return true;
		}//end--private bool IsAvailable

		private void GetListOfplaceID()
		{
			listofplace_ID = new System.Collections.ArrayList();
			{
				string selectSQL = "SELECT ID FROM tbl_place WHERE dsplOrder IS NOT NULL ORDER BY dsplOrder";

				conn = new OleDbConnection(strConn);
				try
				{
					conn.Open();

					cmd = new OleDbCommand(selectSQL, conn);
					dr = cmd.ExecuteReader();
					while(dr.Read())
					{
	
						listofplace_ID.Add(dr["ID"] );
					}
					dr.Close();

					conn.Close();

				}
				catch
				{
					conn.Close();
				}
			}


		}
		
	}//end--public class Add : System.Web.UI.Page
}//end--namespace cottrent
