/*
 * Drives the running site through Browser objects, which keep their own cookies, against one Site
 * fixture shared by the whole class. Book, DayList and Admin wrap the page steps that the tests
 * repeat, and Day turns a day number into a date in the month after today. The tests add bookings
 * on Add.aspx, then read them back from the EditDel.aspx day links and the public calendar's
 * cells. They also check editing, deleting and the sign-on rules. Because the database is shared,
 * each test uses its own days and renters so that the lists it asserts hold only its own bookings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace cottrent.Tests
{
	/// <summary>
	/// Each job of the site as a user runs it in a browser, then the rules that the jobs rest on.
	/// Every test books days of its own in next month.
	/// </summary>
	public class Jobs : IClassFixture<Site>
	{
		/// <summary>
		/// The first of the month after today's, computed once for the run; AddMonths carries
		/// December into January of the next year.
		/// </summary>
		static readonly DateTime NextMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
		readonly Site site;

		public Jobs(Site site)
		{
			this.site = site;
		}

		/// <summary>
		/// Day(1) is NextMonth itself. A larger day count rolls past the month's end, as
		/// Day(17).AddDays(41) does further down.
		/// </summary>
		static DateTime Day(int day)
		{
			return NextMonth.AddDays(day - 1);
		}

		/// <summary>
		/// A new Browser has an empty Address, so SignOn first fetches login.aspx and posts the
		/// default password; with no ReturnUrl it lands on admin.aspx.
		/// </summary>
		static async Task<Browser> Admin()
		{
			Browser browser = new Browser();
			await browser.SignOn();
			return browser;
		}

		/// <summary>
		/// Adds a booking on Add.aspx and returns the page's message.
		/// </summary>
		static async Task<string> Book(Browser browser, string place, string renter, DateTime day)
		{
			// The fresh Get resets the form, and Click may first step the calendar forward before
			// it posts the day, so the Post that follows carries the chosen date.
			await browser.Get("Add.aspx");
			await browser.Click("Calendar1", day);
			await browser.Post("lstPlace", place, "TextBox1", renter, "cmdSubmit", "Submit");
			return browser.Message();
		}

		/// <summary>
		/// The links that EditDel.aspx lists for a day: the booking ID by "place: renter".
		/// </summary>
		static async Task<Dictionary<string, string>> DayList(Browser browser, DateTime day)
		{
			await browser.Get("EditDel.aspx");
			await browser.Click("Calendar1", day);
			Dictionary<string, string> links = new Dictionary<string, string>();
			// Each key is the link text "place: renter". Dictionary.Add throws on a repeated key,
			// so a day may not hold two identical place and renter pairs.
			foreach (Match link in Regex.Matches(browser.Page, "<a href='EditDel.aspx\\?ID=(\\d+)'>([^<]*)</a>"))
				links.Add(link.Groups[2].Value, link.Groups[1].Value);
			return links;
		}

		static string Month(DateTime day)
		{
			// Fixed to en-US so the calendar title matches whatever the test machine's culture is.
			return day.ToString("MMMM yyyy", CultureInfo.GetCultureInfo("en-US"));
		}

		[Fact]
		public async Task PublicCalendarShowsTheMonthAndChangesToAnotherWithItsBookings()
		{
			Assert.Equal("Record added.", await Book(await Admin(), "Lake Cabin", "Ames", Day(3)));

			Browser visitor = new Browser();
			string today = await visitor.Get("");
			Assert.Contains(Month(DateTime.Today), today);
			string page = await visitor.ShowMonth("Calendar1", NextMonth);
			Assert.Contains(Month(NextMonth), page);
			// The exact markup of day 3's cell: every place's line is present, and only the LC
			// line carries a renter.
			string ames = ">3</a><span style='font-family:Arial; font-weight:bold;'><font color='#0000FF'><br>BH: </font>"
				+ "<font color='#FF0000'><br>RC: </font><font color='#DA70D6'><br>LC: Ames</font><font color='#228B22'><br>HB: </font></span>";
			Assert.Contains(ames, page);

			// The same page posted back once its session has ended, then while the database can't be read.
			Browser later = new Browser { Page = today, Address = visitor.Address };
			Assert.Contains(ames, await later.ShowMonth("Calendar1", NextMonth));
			File.Move(site.Database, site.Database + ".away");
			try
			{
				Assert.Contains(Month(NextMonth.AddMonths(1)), await later.ShowMonth("Calendar1", NextMonth.AddMonths(1)));
			}
			finally
			{
				File.Move(site.Database + ".away", site.Database);
			}
		}

		[Fact]
		public async Task SignOnGoesBackToThePageAskedFor()
		{
			Browser browser = new Browser();
			await browser.Get("EditDel.aspx");
			// SignOn posts to this address, which keeps the ReturnUrl, because the address already
			// contains login.aspx.
			Assert.Contains("/login.aspx?ReturnUrl=", browser.Address);
			await browser.SignOn();
			Assert.EndsWith("/EditDel.aspx", browser.Address);
		}

		[Fact]
		public async Task SignOnWithoutAPageAskedForLandsOnTheAdminMenu()
		{
			Browser browser = await Admin();
			Assert.EndsWith("/admin.aspx", browser.Address);
			foreach (string page in new[] { "Add.aspx", "EditDel.aspx", "dayrental.aspx" })
				Assert.Contains("href=\"" + page + "\"", browser.Page);
		}

		[Fact]
		public async Task AddedBookingIsStored()
		{
			Browser admin = await Admin();
			Assert.Equal("Record added.", await Book(admin, "Rose Cottage", "Baker", Day(5)));
			Assert.Equal(new[] { "Rose Cottage: Baker" }, (await DayList(admin, Day(5))).Keys);
		}

		[Fact]
		public async Task DayListsEachOfItsBookingsAsALinkToIt()
		{
			Browser admin = await Admin();
			await Book(admin, "Hill Barn", "Dean", Day(7));
			await Book(admin, "Beach House", "Cole", Day(7));
			// Beach House is listed first although it was booked second.
			Assert.Equal(new[] { "Beach House: Cole", "Hill Barn: Dean" }, (await DayList(admin, Day(7))).Keys);
			Assert.Contains(Day(7).ToString("MMM d, yyyy", CultureInfo.GetCultureInfo("en-US")), admin.Page);
			Assert.Empty(await DayList(admin, Day(8)));
			// OpenHandles counts /proc descriptors on the database file, so zero means every
			// request's connection and reader were closed.
			Assert.Equal(0, site.OpenHandles());
		}

		[Fact]
		public async Task EditSavesTheBookingsPlaceRenterAndDay()
		{
			Browser admin = await Admin();
			await Book(admin, "Beach House", "Evans", Day(9));
			await admin.Get("EditDel.aspx?ID=" + (await DayList(admin, Day(9)))["Beach House: Evans"]);
			Assert.Contains("value=\"Evans\"", admin.Page);
			Assert.Contains("<option selected=\"selected\" value=\"Beach House\">", admin.Page);
			// The calendar link with the white selected style carries Days(Day(9)), which shows
			// the edit calendar opens on the booking's own day.
			Assert.Contains("color:White;width:14%;\"><a href=\"javascript:__doPostBack('EditCalendar','" + Browser.Days(Day(9)) + "')\"", admin.Page);

			await admin.Click("EditCalendar", Day(10));
			await admin.Post("ddlPlace", "Rose Cottage", "txtRenter", "Evans-Ford", "cmdEdit", "Edit");
			Assert.Equal("Record updated.", admin.Message());
			Assert.Equal(new[] { "Rose Cottage: Evans-Ford" }, (await DayList(admin, Day(10))).Keys);
			Assert.Empty(await DayList(admin, Day(9)));
		}

		[Fact]
		public async Task DeleteRemovesTheBookingFromBothCalendars()
		{
			Browser admin = await Admin();
			await Book(admin, "Lake Cabin", "Fox", Day(12));
			await Book(admin, "Lake Cabin", "Gale", Day(13));
			string gale = "EditDel.aspx?ID=" + (await DayList(admin, Day(13)))["Lake Cabin: Gale"];
			// The two-tab case: Fox's page and address are saved, Gale's page is loaded, then
			// Fox's page is restored and posted. Fox must be deleted and Gale must stay, so Delete
			// acts on the posted page and not on the booking opened last.
			string fox = await admin.Get("EditDel.aspx?ID=" + (await DayList(admin, Day(12)))["Lake Cabin: Fox"]);
			string foxAddress = admin.Address;
			// Another booking opened in a second tab before Delete is pressed in the first.
			await admin.Get(gale);
			admin.Page = fox;
			admin.Address = foxAddress;
			await admin.Post("cmdDel", "Delete");
			Assert.Equal("Record deleted.", admin.Message());
			Assert.Empty(await DayList(admin, Day(12)));
			Assert.Equal(new[] { "Lake Cabin: Gale" }, (await DayList(admin, Day(13))).Keys);
			await admin.Get("dayrental.aspx");
			Assert.DoesNotContain("Fox", await admin.ShowMonth("Calendar1", NextMonth));
		}

		[Fact]
		public async Task AddRefusesABookedDayAndPlaceAndAnEmptyRenter()
		{
			Browser admin = await Admin();
			Assert.Equal("Record added.", await Book(admin, "Lake Cabin", "Gray", Day(14)));
			Assert.Equal("This date is already booked. Use edit.", await Book(admin, "Lake Cabin", "Hart", Day(14)));
			Assert.Equal("Record added.", await Book(admin, "Rose Cottage", "Hart", Day(14)));
			// An empty renter fills no lblMsg text; the required-field message appears elsewhere
			// on the page.
			Assert.Equal("", await Book(admin, "Hill Barn", "", Day(14)));
			Assert.Contains("Enter the renter.", admin.Page);
			Assert.Equal(new[] { "Rose Cottage: Hart", "Lake Cabin: Gray" }, (await DayList(admin, Day(14))).Keys);
		}

		[Fact]
		public async Task EditRefusesABookedDayAndPlaceButNotTheBookingItself()
		{
			Browser admin = await Admin();
			await Book(admin, "Beach House", "Ives", Day(16));
			await Book(admin, "Rose Cottage", "Jay", Day(17));
			string jay = "EditDel.aspx?ID=" + (await DayList(admin, Day(17)))["Rose Cottage: Jay"];

			await admin.Get(jay);
			await admin.Click("EditCalendar", Day(16));
			await admin.Post("ddlPlace", "Beach House", "txtRenter", "Jay", "cmdEdit", "Edit");
			Assert.Equal("This date and cottage is already booked.", admin.Message());
			Assert.Equal(new[] { "Rose Cottage: Jay" }, (await DayList(admin, Day(17))).Keys);

			// A booking more than 40 days from the one being edited.
			await Book(admin, "Beach House", "Kemp", Day(17).AddDays(41));
			await admin.Get(jay);
			await admin.Click("EditCalendar", Day(17).AddDays(41));
			await admin.Post("ddlPlace", "Beach House", "txtRenter", "Jay", "cmdEdit", "Edit");
			Assert.Equal("This date and cottage is already booked.", admin.Message());
			Assert.Equal(new[] { "Rose Cottage: Jay" }, (await DayList(admin, Day(17))).Keys);

			await admin.Get(jay);
			// With no calendar click the booking keeps its own day, so the clash is with the
			// booking itself and must be allowed.
			await admin.Post("ddlPlace", "Rose Cottage", "txtRenter", "Jay", "cmdEdit", "Edit");
			Assert.Equal("Record updated.", admin.Message());
		}

		[Fact]
		public async Task SignOnRefusesEmptyBoxesAndWrongPasswordsAndDeniesTheThirdWrongTry()
		{
			Browser browser = new Browser();
			await browser.Get("admin.aspx");
			await browser.SignOn("");
			Assert.Contains("Enter the password.", browser.Page);
			await browser.SignOn("wrong");
			Assert.Contains("The user name or password is wrong.", browser.Page);
			Assert.Contains("<input type=\"password\" name=\"txtPassword\" id=\"txtPassword\" />", browser.Page);
			await browser.SignOn("wrong");
			// The second wrong password still leaves the browser on login.aspx, and the third
			// redirects it to denied.html.
			Assert.Contains("/login.aspx", browser.Address);
			await browser.SignOn("wrong");
			Assert.EndsWith("/denied.html", browser.Address);
		}
	}
}
