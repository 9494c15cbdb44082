using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties;
using Branonor.SpiraTest.AddOns.AlmOctaneImporter.SpiraSoapService;
using StubServers;
using Xunit;

namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter.Tests
{
	/// <summary>
	/// Starts the stand-in servers on free ports and imports the sample workspace once, as the program does
	/// </summary>
	public class ImportFixture
	{
		public readonly SpiraServer Spira;
		public readonly RemoteProject Project;
		public readonly string Status, Log;
		/// <summary>
		/// Overwritten by every call to Import with the progress bar's value at the moment the
		/// import stopped.
		/// </summary>
		public int Progress;
		/// <summary>
		/// Both ports are chosen while the field initializers run, before the constructor starts
		/// the servers on them.
		/// </summary>
		private readonly int spiraPort = FreePort(), octanePort = FreePort();

		public ImportFixture()
		{
			Spira = new SpiraServer(spiraPort, "administrator", "PleaseChange");
			new OctaneServer(octanePort, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-octane.json"));
			Status = Import("PleaseChange", "Welcome1", true);
			Project = Spira.Projects.Single();
			// Polls for up to 10 seconds, rereading the newest matching log each time, until the
			// text holds the word incidents; after the deadline, the last text read is kept as it
			// is.
			DateTime end = DateTime.Now.AddSeconds(10);
			do
			{
				//The log is closed just after the window says the import is complete
				string path = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory))
					.GetFiles("Spira_AlmOctane_Import_1002_*.log").OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
				// FileShare.ReadWrite lets the log be opened even while the importer still has it
				// open for writing.
				using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					Log = reader.ReadToEnd();
				}
			} while (!Log.Contains("incidents") && DateTime.Now < end);
		}

		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Sets the settings as the main window saves them, opens the progress window and waits for the import; returns what it shows
		/// </summary>
		public string Import(string spiraPassword, string octanePassword, bool users)
		{
			Settings settings = Settings.Default;
			settings.SpiraUrl = "http://localhost:" + spiraPort;
			settings.SpiraUserName = "administrator";
			settings.SpiraPassword = spiraPassword;
			settings.OctaneUrl = "http://localhost:" + octanePort;
			settings.OctaneUserName = "sa@nga";
			settings.OctanePassword = octanePassword;
			settings.Users = users;
			settings.Releases = settings.Requirements = settings.TestCases = settings.TestSets = settings.TestRuns = settings.Defects = true;
			using (ProgressForm progressForm = new ProgressForm("1002", "1001"))
			{
				progressForm.Show();
				Control status = progressForm.Controls["lblStatus"];
				DateTime end = DateTime.Now.AddSeconds(60);
				// Application.DoEvents is called every 10 ms so the form can update while this
				// thread waits. The loop ends on a status that starts with Error or contains
				// complete, or after 60 seconds, and the text is returned in every case.
				while (!status.Text.StartsWith("Error") && !status.Text.Contains("complete") && DateTime.Now < end)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
				// Read inside the using block, before the form is disposed.
				Progress = ((ProgressBar)progressForm.Controls["progressBar"]).Value;
				return status.Text;
			}
		}
	}

	/// <summary>
	/// xUnit runs these tests in no fixed order, so each one reads only state that holds whichever
	/// other tests have already imported again.
	/// </summary>
	public class ImportTests : IClassFixture<ImportFixture>
	{
		private readonly ImportFixture fixture;
		private readonly SpiraServer spira;
		private readonly int projectId, templateId;

		public ImportTests(ImportFixture fixture)
		{
			this.fixture = fixture;
			this.spira = fixture.Spira;
			this.projectId = fixture.Project.ProjectId.Value;
			this.templateId = fixture.Project.ProjectTemplateId.Value;
		}

		private RemoteRequirement Requirement(string name)
		{
			return spira.Requirements.Single(r => r.ProjectId == projectId && r.Name == name);
		}

		private string RequirementType(string name)
		{
			// Gives null when the requirement's type id is not among the template's types, so a
			// wrong type fails the comparison instead of throwing. Requirement itself throws
			// unless the product has exactly one requirement with that name.
			return spira.RequirementTypes[templateId].SingleOrDefault(t => t.RequirementTypeId == Requirement(name).RequirementTypeId)?.Name;
		}

		private RemoteTestCase TestCase(string name)
		{
			return spira.TestCases.Single(t => t.ProjectId == projectId && t.Name == name);
		}

		private int UserId(string userName)
		{
			return spira.Users.Single(u => u.UserName == userName).UserId.Value;
		}

		[Fact]
		public void ProductIsNamedAfterTheWorkspaceWithTheImportTypes()
		{
			Assert.Equal("Octane Sample Workspace", fixture.Project.Name);
			// Assert.Subset(superset, subset) passes when every name in the second set is also in
			// the first, so the template may keep its default types as well.
			Assert.Subset(spira.RequirementTypes[templateId].Select(t => t.Name).ToHashSet(), new[] { "Requirement", "Document", "Folder" }.ToHashSet());
			Assert.Subset(spira.TestCaseTypes[templateId].Select(t => t.Name).ToHashSet(), new[] { "Manual", "Automated", "Gherkin" }.ToHashSet());
			Assert.True(spira.TestCaseTypes[templateId].Single(t => t.Name == "Gherkin").IsBdd);
		}

		[Fact]
		public void WorkspaceUsersBecomeSpiraUsers()
		{
			RemoteUser john = spira.Users.Single(u => u.UserName == "jsmith@example.com");
			Assert.Equal(new[] { "John", "Smith", "jsmith@example.com" }, new[] { john.FirstName, john.LastName, john.EmailAddress });
			Assert.Equal("(Unknown)", spira.Users.Single(u => u.UserName == "tester@example.com").FirstName);
		}

		[Fact]
		public void WithoutUsersOneOctaneUserIsMade()
		{
			// Counts the users before a second, successful import with users off. The users added
			// by that import are those past this count, and there must be exactly one, octaneuser.
			int before = spira.Users.Count;
			Assert.Contains("complete", fixture.Import("PleaseChange", "Welcome1", false));
			Assert.Equal("octaneuser", spira.Users.Skip(before).Single().UserName);
		}

		[Fact]
		public void MilestonesAndSprintsAreUnderTheirRelease()
		{
			RemoteRelease[] releases = spira.Releases.Where(r => r.ProjectId == projectId).ToArray();
			Assert.Equal(new[] { "Release 1.0", "Beta", "Sprint 1" }, releases.Select(r => r.Name));
			// Releases are listed in the order they were created. The first one has no parent, and
			// the other two have it as their parent in ReleaseParents.
			Assert.Equal(new[] { 1, 2, 3 }, releases.Select(r => r.ReleaseTypeId));
			Assert.Equal(new int?[] { null, releases[0].ReleaseId, releases[0].ReleaseId }, releases.Select(r => spira.ReleaseParents[r.ReleaseId.Value]));
			Assert.Equal(new DateTime(2026, 1, 16), releases[2].EndDate.Date);
		}

		[Fact]
		public void RequirementsAndStoriesKeepTheirTypesAuthorsAndReleases()
		{
			Assert.Equal(new[] { "Folder", "Requirement", "Document", "Epic", "Feature", "User Story", "Quality" },
				new[] { "Specifications", "Log in", "Product Vision", "Online Store", "Checkout", "Pay by card", "Pages load in 2s" }.Select(RequirementType));
			Assert.Equal(UserId("tester@example.com"), Requirement("Log in").AuthorId);
			Assert.Equal(UserId("jsmith@example.com"), Requirement("Pay by card").AuthorId);
			Assert.Equal(spira.Releases.Single(r => r.ProjectId == projectId && r.Name == "Release 1.0").ReleaseId, Requirement("Pay by card").ReleaseId);
			Assert.Equal(7, spira.Requirements.Count(r => r.ProjectId == projectId));
		}

		[Fact]
		public void RequirementHierarchyIsRebuilt()
		{
			Func<string, int?> parent = name => spira.RequirementParent(Requirement(name).RequirementId.Value);
			Assert.Equal(Requirement("Specifications").RequirementId, parent("Log in"));
			Assert.Equal(Requirement("Specifications").RequirementId, parent("Pages load in 2s"));
			Assert.Equal(Requirement("Online Store").RequirementId, parent("Checkout"));
			Assert.Equal(Requirement("Checkout").RequirementId, parent("Pay by card"));
			Assert.Null(parent("Product Vision"));
		}

		[Fact]
		public void TestsBecomeTestCasesWithAStepForEachScriptLine()
		{
			Func<string, string> type = name => spira.TestCaseTypes[templateId].Single(t => t.TestCaseTypeId == TestCase(name).TestCaseTypeId).Name;
			Assert.Equal(new[] { "Manual", "Automated", "Gherkin" }, new[] { "Log in", "Log in (automated)", "Checkout" }.Select(type));
			Assert.Equal(new[] { "Open the login page", "Type the user and password", "Press Log In" },
				spira.TestSteps[TestCase("Log in").TestCaseId.Value].Select(s => s.Description));
			// Step positions count from 1 in script order. Checkout, the Gherkin test, gets no
			// steps at all.
			Assert.Equal(new[] { 1, 2, 3 }, spira.TestSteps[TestCase("Log in").TestCaseId.Value].Select(s => s.Position));
			Assert.Empty(spira.TestSteps[TestCase("Checkout").TestCaseId.Value]);
		}

		[Fact]
		public void TestSuiteBecomesATestSetHoldingItsTests()
		{
			int testSetId = spira.TestSets.Single(s => s.ProjectId == projectId && s.Name == "Smoke").TestSetId.Value;
			// Mappings are compared in the order they were added, so Log in must be mapped into
			// the set before Checkout.
			Assert.Equal(new[] { TestCase("Log in").TestCaseId.Value, TestCase("Checkout").TestCaseId.Value },
				spira.TestSetTestCases.Where(m => m.TestSetId == testSetId).Select(m => m.TestCaseId));
		}

		[Fact]
		public void RunsAreRecordedWithTheirStatusAndDuration()
		{
			RemoteAutomatedTestRun[] runs = spira.TestRuns.Where(r => r.ProjectId == projectId).ToArray();
			//The automated test's run counts for the manual test that it covers too
			Assert.Equal(new[] { "Log in run:2", "Nightly log in:1", "Nightly log in:1", "Checkout run:5" }, runs.Select(r => r.Name + ":" + r.ExecutionStatusId));
			Assert.Equal(new[] { "Log in", "Log in", "Log in (automated)", "Checkout" }, runs.Select(r => spira.TestCases.Single(t => t.TestCaseId == r.TestCaseId).Name));
			Assert.Equal(new DateTime(2026, 1, 10, 9, 0, 0, DateTimeKind.Utc), runs[0].StartDate.ToUniversalTime());
			// Each duration is end minus start, in milliseconds. For example, 90000 is 90 seconds
			// and 4500 is 4.5 seconds, and the two records of the automated run share that value.
			Assert.Equal(new[] { 90000.0, 4500.0, 4500.0, 60000.0 }, runs.Select(r => (r.EndDate.Value - r.StartDate).TotalMilliseconds));
		}

		[Fact]
		public void DefectsBecomeIncidents()
		{
			RemoteIncident[] incidents = spira.Incidents.Where(i => i.ProjectId == projectId).ToArray();
			Assert.Equal(new[] { "Card declined twice", "Typo on the home page" }, incidents.Select(i => i.Name));
			//Opened by whoever detected the defect, else by its author
			Assert.Equal(new int?[] { UserId("tester@example.com"), UserId("jsmith@example.com") }, incidents.Select(i => i.OpenerId));
			Assert.Equal(new[] { "The second try fails", "Empty Description" }, incidents.Select(i => i.Description));
			Assert.Equal(spira.Releases.Single(r => r.ProjectId == projectId && r.Name == "Release 1.0").ReleaseId, incidents[0].DetectedReleaseId);
		}

		[Fact]
		public void TasksKeepTheirEffortInMinutesAndTheirStory()
		{
			RemoteTask task = spira.Tasks.Single(t => t.ProjectId == projectId);
			Assert.Equal(new int?[] { 240, 180, 60 }, new[] { task.EstimatedEffort, task.ActualEffort, task.RemainingEffort });
			Assert.Equal(Requirement("Pay by card").RequirementId, task.RequirementId);
		}

		[Fact]
		public void ProgressReachesTheEndAndTheLogCountsEachKind()
		{
			Assert.Equal(7, fixture.Progress);
			Assert.Contains("complete", fixture.Status);
			Assert.Contains("Added user: tester@example.com", fixture.Log);
			foreach (string count in new[] { "2 users", "1 releases", "4 requirement folders", "3 requirements", "3 test cases", "1 test sets", "3 test runs", "2 incidents" })
			{
				Assert.Contains("Imported " + count + Environment.NewLine, fixture.Log);
			}
		}

		[Fact]
		public void WrongLoginsStopTheImport()
		{
			// Each call is a full import attempt. A wrong Spira password is refused by
			// Connection_Authenticate1, and a wrong Octane password gets 401 from sign_in. The two
			// failures give different status texts.
			Assert.Equal("Error: Failed to authenticate with Spira using login: 'administrator' so terminating import!", fixture.Import("wrong", "Welcome1", true));
			Assert.Equal("Error: Import Aborted", fixture.Import("PleaseChange", "wrong", true));
		}
	}

	public class UtilsTests
	{
		[Fact]
		public void OctaneStatusesMapToSpiraExecutionStatuses()
		{
			// Matching ignores case, as FAILED and blocked show. Planned, In Progress and null all
			// give 3.
			Assert.Equal(new[] { 2, 1, 5, 4, 3, 3, 3 },
				new[] { "Passed", "FAILED", "blocked", "Skipped", "Planned", "In Progress", null }.Select(Utils.ConvertExecutionStatus));
		}
	}
}
