//Stand-in for the Spira server: implements the importer's own ISoapService in memory over WCF, at
//{url}/Services/v7_0/SoapService.svc, for the one login it was started with; prints a line for each thing it stores
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Branonor.SpiraTest.AddOns.AlmOctaneImporter.SpiraSoapService;

namespace StubServers
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
	public class SpiraServer : ISoapService
	{
		private readonly string userName, password;
		private readonly string apiKey = Guid.NewGuid().ToString();
		private int lastId;

		//What was stored, with the ids given to it (the requirements in outline order)
		public readonly List<RemoteProject> Projects = new List<RemoteProject>();
		public readonly List<RemoteUser> Users = new List<RemoteUser>();
		public readonly List<RemoteRelease> Releases = new List<RemoteRelease>();
		public readonly Dictionary<int, int?> ReleaseParents = new Dictionary<int, int?>();
		public readonly List<RemoteRequirement> Requirements = new List<RemoteRequirement>();
		public readonly Dictionary<int, int> RequirementLevels = new Dictionary<int, int>();
		public readonly List<RemoteTestCase> TestCases = new List<RemoteTestCase>();
		public readonly Dictionary<int, List<RemoteTestStep>> TestSteps = new Dictionary<int, List<RemoteTestStep>>();
		public readonly List<RemoteTestSet> TestSets = new List<RemoteTestSet>();
		public readonly List<RemoteTestSetTestCaseMapping> TestSetTestCases = new List<RemoteTestSetTestCaseMapping>();
		public readonly List<RemoteAutomatedTestRun> TestRuns = new List<RemoteAutomatedTestRun>();
		public readonly List<RemoteIncident> Incidents = new List<RemoteIncident>();
		public readonly List<RemoteTask> Tasks = new List<RemoteTask>();

		//The types of each product's template, by template id
		public readonly Dictionary<int, List<RemoteRequirementType>> RequirementTypes = new Dictionary<int, List<RemoteRequirementType>>();
		public readonly Dictionary<int, List<RemoteTestCaseType>> TestCaseTypes = new Dictionary<int, List<RemoteTestCaseType>>();
		public readonly Dictionary<int, List<RemoteIncidentType>> IncidentTypes = new Dictionary<int, List<RemoteIncidentType>>();

		public SpiraServer(int port, string userName, string password)
		{
			this.userName = userName;
			this.password = password;
			ServiceHost host = new ServiceHost(this, new Uri("http://localhost:" + port + "/Services/v7_0/SoapService.svc"));
			host.AddServiceEndpoint(typeof(ISoapService), new BasicHttpBinding(), "");
			host.Open();
		}

		/// <summary>
		/// Only the API key from Connection_Authenticate1 is compared; the user name in the
		/// credentials and the user's role in the product are not checked, as Spira checks them.
		/// </summary>
		private void Check(RemoteCredentials credentials)
		{
			if (credentials == null || credentials.ApiKey != apiKey)
			{
				throw new FaultException("Not authenticated");
			}
		}

		public RemoteCredentials Connection_Authenticate1(string userName, string password, string plugInName)
		{
			bool valid = userName == this.userName && password == this.password;
			Console.WriteLine("Login '{0}' by {1}: {2}", userName, plugInName, valid ? "accepted" : "refused");
			return valid ? new RemoteCredentials { UserName = userName, ApiKey = apiKey } : null;
		}

		/// <summary>
		/// existingProjectId is ignored, so every product gets a new template with the default
		/// types set below, whereas Spira bases the new product on the one given.
		/// </summary>
		public RemoteProject Project_Create(RemoteCredentials credentials, RemoteProject remoteProject, int? existingProjectId)
		{
			Check(credentials);
			remoteProject.ProjectId = ++lastId;
			int templateId = ++lastId;
			remoteProject.ProjectTemplateId = templateId;
			Projects.Add(remoteProject);
			//A new template has the default types
			RequirementTypes[templateId] = new[] { "Feature", "User Story", "Quality", "Epic" }.Select(name => new RemoteRequirementType { RequirementTypeId = ++lastId, Name = name, IsActive = true }).ToList();
			TestCaseTypes[templateId] = new[] { "Functional", "Scenario" }.Select(name => new RemoteTestCaseType { TestCaseTypeId = ++lastId, Name = name, IsActive = true }).ToList();
			IncidentTypes[templateId] = new[] { "Incident", "Bug" }.Select(name => new RemoteIncidentType { IncidentTypeId = ++lastId, Name = name }).ToList();
			Console.WriteLine("Product PR:{0} '{1}' with template PT:{2}", remoteProject.ProjectId, remoteProject.Name, templateId);
			return remoteProject;
		}

		public RemoteProject Project_RetrieveById(RemoteCredentials credentials, int projectId)
		{
			Check(credentials);
			return Projects.FirstOrDefault(p => p.ProjectId == projectId);
		}

		/// <summary>
		/// The password, question, answer, product and role are only printed, whereas Spira stores
		/// the password and adds the user to the product with that role.
		/// </summary>
		public RemoteUser User_Create(RemoteCredentials credentials, RemoteUser remoteUser, string password, string passwordQuestion, string passwordAnswer, int projectId, int projectRoleId)
		{
			Check(credentials);
			if (Users.Any(u => u.UserName == remoteUser.UserName))
			{
				throw new FaultException("The user name '" + remoteUser.UserName + "' is already in use");
			}
			remoteUser.UserId = ++lastId;
			Users.Add(remoteUser);
			Console.WriteLine("User US:{0} '{1}' ({2} {3}, {4}) in PR:{5} as role {6}", remoteUser.UserId, remoteUser.UserName, remoteUser.FirstName, remoteUser.LastName, remoteUser.EmailAddress, projectId, projectRoleId);
			return remoteUser;
		}

		public RemoteRelease Release_Create(RemoteCredentials credentials, RemoteRelease remoteRelease, int? parentReleaseId)
		{
			Check(credentials);
			remoteRelease.ReleaseId = ++lastId;
			Releases.Add(remoteRelease);
			ReleaseParents[remoteRelease.ReleaseId.Value] = parentReleaseId;
			Console.WriteLine("Release RL:{0} '{1}' type {2} ({3:d} - {4:d}) parent RL:{5}", remoteRelease.ReleaseId, remoteRelease.Name, remoteRelease.ReleaseTypeId, remoteRelease.StartDate, remoteRelease.EndDate, parentReleaseId);
			return remoteRelease;
		}

		public RemoteRequirement Requirement_Create1(RemoteCredentials credentials, RemoteRequirement remoteRequirement, int indentPosition)
		{
			Check(credentials);
			RemoteRequirement last = Requirements.LastOrDefault(r => r.ProjectId == remoteRequirement.ProjectId);
			int lastLevel = last == null ? 0 : RequirementLevels[last.RequirementId.Value];
			remoteRequirement.RequirementId = ++lastId;
			Requirements.Add(remoteRequirement);
			RequirementLevels[remoteRequirement.RequirementId.Value] = last == null ? 0 : Math.Max(0, Math.Min(lastLevel + 1, lastLevel + indentPosition));
			Console.WriteLine("Requirement RQ:{0} '{1}' type {2} author US:{3} release RL:{4}", remoteRequirement.RequirementId, remoteRequirement.Name, remoteRequirement.RequirementTypeId, remoteRequirement.AuthorId, remoteRequirement.ReleaseId);
			return remoteRequirement;
		}

		/// <summary>
		/// Puts the requirement (with the ones below it) right after the destination and the ones below it, at its level
		/// </summary>
		public void Requirement_Move(RemoteCredentials credentials, int projectId, int destinationRequirementId, int requirementId)
		{
			Check(credentials);
			List<RemoteRequirement> block = Subtree(requirementId);
			int shift = RequirementLevels[destinationRequirementId] - RequirementLevels[requirementId];
			Requirements.RemoveAll(block.Contains);
			block.ForEach(r => RequirementLevels[r.RequirementId.Value] += shift);
			Requirements.InsertRange(Requirements.IndexOf(Subtree(destinationRequirementId).Last()) + 1, block);
			Console.WriteLine("Requirement RQ:{0} moved after RQ:{1}", requirementId, destinationRequirementId);
		}

		/// <summary>
		/// Makes the requirement (with the ones below it) a child of the requirement above it
		/// </summary>
		public void Requirement_Indent(RemoteCredentials credentials, int projectId, int requirementId)
		{
			Check(credentials);
			List<RemoteRequirement> block = Subtree(requirementId);
			RemoteRequirement above = Requirements.Take(Requirements.IndexOf(block[0])).LastOrDefault(r => r.ProjectId == projectId);
			if (above == null || RequirementLevels[above.RequirementId.Value] < RequirementLevels[requirementId])
			{
				throw new FaultException("Requirement RQ:" + requirementId + " cannot be indented");
			}
			block.ForEach(r => RequirementLevels[r.RequirementId.Value]++);
			Console.WriteLine("Requirement RQ:{0} indented under RQ:{1}", requirementId, RequirementParent(requirementId));
		}

		/// <summary>
		/// The parent of a requirement in the outline, or null at the top
		/// </summary>
		public int? RequirementParent(int requirementId)
		{
			int index = Requirements.FindIndex(r => r.RequirementId == requirementId);
			int level = RequirementLevels[requirementId];
			return Requirements.Take(index).LastOrDefault(r => r.ProjectId == Requirements[index].ProjectId && RequirementLevels[r.RequirementId.Value] < level)?.RequirementId;
		}

		private List<RemoteRequirement> Subtree(int requirementId)
		{
			int index = Requirements.FindIndex(r => r.RequirementId == requirementId);
			int level = RequirementLevels[requirementId];
			return Requirements.Skip(index).TakeWhile((r, i) => i == 0 || RequirementLevels[r.RequirementId.Value] > level).ToList();
		}

		public RemoteRequirementType Requirement_AddType(RemoteCredentials credentials, int projectTemplateId, RemoteRequirementType remoteRequirementType)
		{
			Check(credentials);
			remoteRequirementType.RequirementTypeId = ++lastId;
			RequirementTypes[projectTemplateId].Add(remoteRequirementType);
			Console.WriteLine("Requirement type {0} '{1}' in PT:{2}", remoteRequirementType.RequirementTypeId, remoteRequirementType.Name, projectTemplateId);
			return remoteRequirementType;
		}

		public RemoteRequirementType[] Requirement_RetrieveTypes(RemoteCredentials credentials, int projectTemplateId)
		{
			Check(credentials);
			return RequirementTypes[projectTemplateId].ToArray();
		}

		public RemoteTestCase TestCase_Create(RemoteCredentials credentials, RemoteTestCase remoteTestCase)
		{
			Check(credentials);
			remoteTestCase.TestCaseId = ++lastId;
			TestCases.Add(remoteTestCase);
			TestSteps[remoteTestCase.TestCaseId.Value] = new List<RemoteTestStep>();
			Console.WriteLine("Test case TC:{0} '{1}' type {2}", remoteTestCase.TestCaseId, remoteTestCase.Name, remoteTestCase.TestCaseTypeId);
			return remoteTestCase;
		}

		public RemoteTestStep TestCase_AddStep(RemoteCredentials credentials, RemoteTestStep remoteTestStep, int testCaseId)
		{
			Check(credentials);
			remoteTestStep.TestStepId = ++lastId;
			TestSteps[testCaseId].Add(remoteTestStep);
			Console.WriteLine("Test step TS:{0} #{1} of TC:{2}: {3}", remoteTestStep.TestStepId, remoteTestStep.Position, testCaseId, remoteTestStep.Description);
			return remoteTestStep;
		}

		public RemoteTestCaseType TestCase_AddType(RemoteCredentials credentials, int projectTemplateId, RemoteTestCaseType remoteTestCaseType)
		{
			Check(credentials);
			remoteTestCaseType.TestCaseTypeId = ++lastId;
			TestCaseTypes[projectTemplateId].Add(remoteTestCaseType);
			Console.WriteLine("Test case type {0} '{1}' in PT:{2}", remoteTestCaseType.TestCaseTypeId, remoteTestCaseType.Name, projectTemplateId);
			return remoteTestCaseType;
		}

		public RemoteTestCaseType[] TestCase_RetrieveTypes(RemoteCredentials credentials, int projectTemplateId)
		{
			Check(credentials);
			return TestCaseTypes[projectTemplateId].ToArray();
		}

		public RemoteAutomatedTestRun TestRun_RecordAutomated1(RemoteCredentials credentials, RemoteAutomatedTestRun remoteTestRun)
		{
			Check(credentials);
			remoteTestRun.TestRunId = ++lastId;
			TestRuns.Add(remoteTestRun);
			Console.WriteLine("Test run TR:{0} '{1}' of TC:{2} status {3} from {4:o} to {5:o}", remoteTestRun.TestRunId, remoteTestRun.Name, remoteTestRun.TestCaseId, remoteTestRun.ExecutionStatusId, remoteTestRun.StartDate, remoteTestRun.EndDate);
			return remoteTestRun;
		}

		public RemoteTestSet TestSet_Create(RemoteCredentials credentials, RemoteTestSet remoteTestSet)
		{
			Check(credentials);
			remoteTestSet.TestSetId = ++lastId;
			TestSets.Add(remoteTestSet);
			Console.WriteLine("Test set TX:{0} '{1}'", remoteTestSet.TestSetId, remoteTestSet.Name);
			return remoteTestSet;
		}

		/// <summary>
		/// ownerId, existingTestSetTestCaseId and parameters are ignored and no id is given: each
		/// mapping is appended as passed and returned unchanged, whereas Spira can place it before
		/// an existing entry of the set.
		/// </summary>
		public RemoteTestSetTestCaseMapping[] TestSet_AddTestMapping(RemoteCredentials credentials, int projectId, RemoteTestSetTestCaseMapping remoteTestSetTestCaseMapping, int? ownerId, int? existingTestSetTestCaseId, string[] parameters)
		{
			Check(credentials);
			TestSetTestCases.Add(remoteTestSetTestCaseMapping);
			Console.WriteLine("Test set TX:{0} holds TC:{1}", remoteTestSetTestCaseMapping.TestSetId, remoteTestSetTestCaseMapping.TestCaseId);
			return new[] { remoteTestSetTestCaseMapping };
		}

		public RemoteIncident Incident_Create(RemoteCredentials credentials, RemoteIncident remoteIncident)
		{
			Check(credentials);
			remoteIncident.IncidentId = ++lastId;
			Incidents.Add(remoteIncident);
			Console.WriteLine("Incident IN:{0} '{1}' type {2} opener US:{3} release RL:{4}: {5}", remoteIncident.IncidentId, remoteIncident.Name, remoteIncident.IncidentTypeId, remoteIncident.OpenerId, remoteIncident.DetectedReleaseId, remoteIncident.Description);
			return remoteIncident;
		}

		public RemoteIncidentType[] Incident_RetrieveTypes(RemoteCredentials credentials, int projectTemplateId)
		{
			Check(credentials);
			return IncidentTypes[projectTemplateId].ToArray();
		}

		public RemoteTask Task_Create(RemoteCredentials credentials, RemoteTask remoteTask)
		{
			Check(credentials);
			remoteTask.TaskId = ++lastId;
			Tasks.Add(remoteTask);
			Console.WriteLine("Task TK:{0} '{1}' of RQ:{2} effort (minutes) estimated {3}, actual {4}, remaining {5}", remoteTask.TaskId, remoteTask.Name, remoteTask.RequirementId, remoteTask.EstimatedEffort, remoteTask.ActualEffort, remoteTask.RemainingEffort);
			return remoteTask;
		}
	}
}
