using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace cottrent.Tests
{
	/// <summary>
	/// Starts the site as the README's start command does, on a copy of src/ whose database is
	/// made anew from the shipped schema, and stops it at the end.
	/// </summary>
	public class Site : IDisposable
	{
		public const string Url = "http://127.0.0.1:18080/";
		readonly string root = Path.Combine(Path.GetTempPath(), "cottrent-test-" + Guid.NewGuid().ToString("N"));
		readonly Process serve;

		public Site()
		{
			string repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
			foreach (string file in Directory.GetFiles(Path.Combine(repo, "src"), "*", SearchOption.AllDirectories))
			{
				string name = Path.GetRelativePath(Path.Combine(repo, "src"), file);
				if (name.StartsWith("obj") || name.Contains(".mdb"))
					continue;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, name)));
				File.Copy(file, Path.Combine(root, name));
			}
			serve = Process.Start("bash", new[] { Path.Combine(repo, "serve"), "18080", root });
			using (HttpClient client = new HttpClient())
			{
				// Mono compiles each page on its first request.
				for (DateTime end = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000))
				{
					try
					{
						client.GetAsync(Url + "dayrental.aspx").Result.EnsureSuccessStatusCode();
						break;
					}
					catch (Exception) when (DateTime.Now < end) {}
				}
			}
		}

		/// <summary>
		/// The site's database file.
		/// </summary>
		public string Database
		{
			get { return Path.Combine(root, "App_Data", "cottrent.mdb"); }
		}

		/// <summary>
		/// How many files are open on the database, in every process.
		/// </summary>
		public int OpenHandles()
		{
			int count = 0;
			foreach (string process in Directory.GetDirectories("/proc"))
				try
				{
					foreach (string fd in Directory.GetFiles(Path.Combine(process, "fd")))
						if (new FileInfo(fd).LinkTarget == Database)
							count++;
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {}
			return count;
		}

		public void Dispose()
		{
			Process.Start("kill", serve.Id.ToString()).WaitForExit();
			serve.WaitForExit();
			Directory.Delete(root, true);
		}
	}

	/// <summary>
	/// A browser: keeps its cookies, follows redirects and posts a page's forms back with their
	/// hidden fields.
	/// </summary>
	public class Browser
	{
		readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
		public string Page = "";
		public string Address = "";

		public async Task<string> Get(string address)
		{
			return await Read(await client.GetAsync(Site.Url + address));
		}

		/// <summary>
		/// Posts the last page's form to its own address.
		/// </summary>
		public async Task<string> Post(params string[] nameValues)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (Match hidden in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
			for (int i = 0; i < nameValues.Length; i += 2)
				fields[nameValues[i]] = nameValues[i + 1];
			return await Read(await client.PostAsync(Address, new FormUrlEncodedContent(fields)));
		}

		/// <summary>
		/// Clicks a day on a calendar, after the link to its month where the calendar does not
		/// show it.
		/// </summary>
		public async Task<string> Click(string calendar, DateTime day)
		{
			if (!Page.Contains("__doPostBack('" + calendar + "','" + Days(day) + "')"))
				await ShowMonth(calendar, day);
			return await Post("__EVENTTARGET", calendar, "__EVENTARGUMENT", Days(day));
		}

		/// <summary>
		/// Follows a calendar's links to the month of this day, a later month than it shows: the
		/// server takes only the months that the page links to, the one before and the one after.
		/// </summary>
		public async Task<string> ShowMonth(string calendar, DateTime day)
		{
			string month = "V" + Days(new DateTime(day.Year, day.Month, 1));
			while (!Page.Contains("__doPostBack('" + calendar + "','" + month + "')"))
			{
				MatchCollection links = Regex.Matches(Page, "__doPostBack\\('" + calendar + "','(V\\d+)'\\)");
				await Post("__EVENTTARGET", calendar, "__EVENTARGUMENT", links[links.Count - 1].Groups[1].Value);
			}
			return await Post("__EVENTTARGET", calendar, "__EVENTARGUMENT", month);
		}

		public async Task<string> SignOn(string password = "cottage")
		{
			if (!Address.Contains("login.aspx"))
				await Get("login.aspx");
			return await Post("txtUserName", "admin", "txtPassword", password, "butSignOn", "Sign on");
		}

		/// <summary>
		/// The label's text, as the page shows it.
		/// </summary>
		public string Message()
		{
			Match label = Regex.Match(Page, "<span id=\"lblMsg\"[^>]*>(.*?)</span>");
			return Regex.Replace(label.Groups[1].Value, "<[^>]*>", "");
		}

		/// <summary>
		/// A calendar day's postback argument: its count of days from 2000-01-01.
		/// </summary>
		public static string Days(DateTime day)
		{
			return (day - new DateTime(2000, 1, 1)).Days.ToString();
		}

		async Task<string> Read(HttpResponseMessage response)
		{
			Address = response.RequestMessage.RequestUri.ToString();
			Page = await response.Content.ReadAsStringAsync();
			response.EnsureSuccessStatusCode();
			return Page;
		}
	}
}
