using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
//added:
using System.Web.Security; // for authentication of the site

namespace cottrent
{
	/// <summary>
	/// Summary description for login.
	/// </summary>
	public class login : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox txtUserName;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.Label lblMsg;
		protected System.Web.UI.WebControls.Button butSignOn;


		private void Page_Load(object sender, System.EventArgs e)
		{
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
			this.butSignOn.Click += new System.EventHandler(this.butSignOn_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


		private void butSignOn_Click(object sender, System.EventArgs e)
		{
		//redirect from login page: if user know the login and passsword, then direct them to admin pafe

			if (Page.IsValid)
			{
				// Checks the name and password against the credentials in the forms authentication
				// configuration.
				if (System.Web.Security.FormsAuthentication.Authenticate(txtUserName.Text,txtPassword.Text))
				{
					// true makes the auth cookie persistent. The user then goes to the requested
					// page or the default page.
					System.Web.Security.FormsAuthentication.RedirectFromLoginPage(txtUserName.Text,true);
				}
				else
				{
					txtPassword.Text = "";
					// Tries is null at first, which Convert turns into 0. The third failed attempt
					// redirects. The count lives in view state, so it only lasts across this
					// form's postbacks.
					if (Convert.ToInt32(ViewState["Tries"]) > 1)
						Response.Redirect("../denied.html");
					else
					{
						ViewState["Tries"] = Convert.ToInt32(ViewState["Tries"])+ 1;
						lblMsg.Visible=true;
					}
				}
			}
		}
	}
}
