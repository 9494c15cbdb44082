using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using Branonor.SpiraTest.AddOns.AlmOctaneImporter.SpiraSoapService;
using Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties;

using MicroFocus.Adm.Octane.Api.Core.Entities;
using MicroFocus.Adm.Octane.Api.Core.Connector;
using MicroFocus.Adm.Octane.Api.Core.Connector.Authentication;
using MicroFocus.Adm.Octane.Api.Core.Connector.Exceptions;
using MicroFocus.Adm.Octane.Api.Core.Services;
using MicroFocus.Adm.Octane.Api.Core.Services.RequestContext;

using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.ServiceModel;

namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter
{
	/// <summary>
	/// Imports the Octane project into Spira
	/// </summary>
	/// <remarks>Must be run from a worker thread since it blocks on the web services calls</remarks>
	public class ImportThread
	{
		//Attributes
		protected ProgressForm progressForm;
		private const int PROJECT_ROLE_ID = 5;  //Product Owner - we'll treat all that we import as product owners
		//SDK constants
		private const int MAX_CUSTOM_PROPERTIES = 99;
		protected string octaneWorkspaceId = null;
		protected string octaneSharedSpaceId = null;

		//For mapping Octane IDs to Spira IDs, we'll keep a set of dictionaries
		protected Dictionary<string, int> testCaseMapping;
		/// <summary>
		/// Each map goes from an Octane id string to the Spira id created for it. Later steps
		/// resolve links through these maps, so an artifact whose create failed is never linked.
		/// </summary>
		protected Dictionary<string, int> testStepMapping;
		protected Dictionary<string, int> testSetMapping;
		protected Dictionary<string, int> usersMapping;
		protected Dictionary<string, int> releaseMapping;
		protected Dictionary<string, int> releaseMilestoneMapping;
		protected Dictionary<string, int> releaseSprintMapping;
		protected Dictionary<string, int> requirementMapping;
		protected Dictionary<string, int> requirementWorkItemMapping;
		protected Dictionary<string, int> incidentMapping;
		protected Dictionary<string, int> taskMapping;
		/// <summary>
		/// Unlike the other maps, this one is created with the instance and is not reset when
		/// ImportData starts.
		/// </summary>
		protected Dictionary<string, int> testRunMapping = new Dictionary<string, int>();

		/// <summary>
		/// These ids are set by ImportProject and stay 0 until it runs. Every artifact import
		/// depends on them.
		/// </summary>
		protected int newProjectId, newProjectTemplateId;

		//Web Service Proxies
		protected RemoteCredentials credentials;

		//The octane client
		RestConnector restConnector;

		//The entity services for working with ALM Octane
		EntityService entityService;

		//The non-generic entity service for working with ALM Octane
		//Used for those entities not going through the common framework
		//e.g. Test-Script, Attachments, Comments etc.
		NonGenericsEntityService nonGenericsEntityService;
		
		//Spira
		SoapServiceClient spiraClient;
		StreamWriter streamWriter;

		//Used for paginating data when retrieving lists
		private const int PAGE_SIZE = 25;
		
		/// <summary>
		/// Whether verbose output is enabled
		/// </summary>
		protected const bool isVerbose = true;

		//Constructor
		public ImportThread(ProgressForm progressForm, string octaneWorkspaceId, string octaneSharedSpaceId)
		{
			// Only ids are stored here. The connections, maps and log file are all set up in
			// ImportData.
			this.progressForm = progressForm;
			this.octaneWorkspaceId = octaneWorkspaceId;
			this.octaneSharedSpaceId = octaneSharedSpaceId;
		}

		/// <summary>
		/// Configures the various application settings for the basic HTTP Binding we
		/// use in our web services proxies. These are needed to allow us to transfer
		/// large volumes of data in a single transaction e.g. retrieve all the artifacts
		/// belonging to a single project.
		/// </summary>
		/// <param name="httpBinding">The binding used by the web service client proxies</param>
		public void ConfigureBinding(BasicHttpBinding httpBinding, Uri uri)
		{
			httpBinding.AllowCookies = true;
			// This is 100,000,000 bytes (about 95 MB). In buffered transfer mode WCF requires
			// MaxBufferSize to equal MaxReceivedMessageSize, so the two values must change
			// together.
			httpBinding.MaxBufferSize = 100000000;
			httpBinding.MaxReceivedMessageSize = 100000000;
			// Ten-minute send and receive timeouts allow whole-project transfers without the call
			// being cut off.
			httpBinding.ReceiveTimeout = new TimeSpan(0, 10, 0);
			httpBinding.SendTimeout = new TimeSpan(0, 10, 0);
			// The reader quotas are lifted to the maximum, so large string fields and deep or wide
			// XML in responses are not rejected while reading.
			httpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
			httpBinding.ReaderQuotas.MaxDepth = int.MaxValue;
			httpBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
			httpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
			httpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;

			//Set the security mode
			if (uri.Scheme == "https")
			{
				// Uri.Scheme is always lower case, so only an https address takes this branch. It
				// gets transport security with no client credential; the login goes through the
				// SOAP call instead.
				httpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
				httpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

				//Permits self-signed certificates on developer PCs and servers
				PermissiveCertificatePolicy.Enact("");
			}
			else
			{
				httpBinding.Security.Mode = BasicHttpSecurityMode.None;
			}
		}

		/// <summary>
		/// Imports the project definition from Octane
		/// </summary>
		private void ImportProject()
		{
			try
			{
				streamWriter.WriteLine(string.Format("Importing Octane project {0} to Spira...", octaneWorkspaceId));

				//Create the context object with the project and shared space ID
				SharedSpaceContext context = new SharedSpaceContext(octaneSharedSpaceId);

				//Now retrieve the project data from Octane
				Workspace octaneProject = this.entityService.GetById<Workspace>(context, octaneWorkspaceId, null);
				// A null workspace stops the import before anything is created in Spira.
				if (octaneProject == null)
				{
					throw new System.ApplicationException(string.Format("Empty project data returned by Octane for workspace '{0}' so aborting import", octaneWorkspaceId));
				}

				//First we need to add the project
				RemoteProject remoteProject = new RemoteProject();
				remoteProject.Name = octaneProject.Name;
				remoteProject.Active = true;
				remoteProject = spiraClient.Project_Create(credentials, remoteProject, null);
				streamWriter.WriteLine("New Project '" + remoteProject.Name + "' Created");

				//Populate the new ProjectId
				int remoteProjectId = remoteProject.ProjectId.Value;
				// The project is read back after creation because the create call's result is not
				// used for ProjectTemplateId. Both ids are taken from this second read.
				remoteProject = spiraClient.Project_RetrieveById(credentials, remoteProjectId);
				if (remoteProject == null)
				{
					streamWriter.WriteLine("Error: Unable to retrieve newly created project  PR:" + remoteProjectId.ToString());
					throw new ApplicationException("Error: Unable to retrieve newly created project  PR:" + remoteProjectId.ToString());
				}

				//Populate the new ProjectId AND ProjectTemplateId
				this.newProjectId = remoteProject.ProjectId.Value;
				// newProjectTemplateId scopes the requirement, test case and incident types that
				// ImportData adds and retrieves.
				this.newProjectTemplateId = remoteProject.ProjectTemplateId.Value;
			}
			//Log exceptions
			catch (System.ApplicationException exception)
			{
				// Both catch blocks rethrow after logging. A failed project creation therefore
				// aborts ImportData, unlike the per-artifact imports, which swallow errors.
				streamWriter.WriteLine("Unable to access the Octane API. The error message is: " + exception.Message);
				//We need to pass up the chain
				throw;
			}
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("General error importing data from Octane to Spira The error message is: " + exception.Message);
				//We need to pass up the chain
				throw;
			}
		}

		/// <summary>
		/// Imports the various users into Spira and maintains a mapping
		/// </summary>
		/// <param name="userId">The user that will own all the imported artifacts</param>
		private void ImportUsers(int userId)
		{
			try
			{
				// Users come from the workspace, not the whole shared space, so only members of
				// this workspace are imported.
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.WorkspaceUser> octaneUsersList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.WorkspaceUser>(context);
				if (octaneUsersList != null && octaneUsersList.data != null)
				{
					foreach (MicroFocus.Adm.Octane.Api.Core.Entities.WorkspaceUser octaneUser in octaneUsersList.data)
					{
						string octaneUserId = octaneUser.Id;
						string userName = octaneUser.Name;
						string firstName = octaneUser.FirstName;
						string lastName = octaneUser.LastName;
						string emailAddress = octaneUser.Email;

						//Handle null names
						if (string.IsNullOrWhiteSpace(firstName))
						{
							firstName = "(Unknown)";
						}
						// Blank first or last names are replaced with a fixed placeholder, so the
						// Spira user always has both parts.
						if (string.IsNullOrWhiteSpace(lastName))
						{
							lastName = "(Unknown)";
						}

						//Because of problems configuring ALM Octane with LDAP every attempt to access external users
						//(such as Octane items submitted by external users) will result in a breakage. So we need
						//to catch exceptions here.
						try
						{
							//Only create the user if user creation is enabled within the application settings
							if (Settings.Default.Users)
							{
								// Creating the user and adding its mapping share this try. If
								// User_Create throws, that Octane user is left unmapped, and items
								// that reference them get no author or opener. A repeated Octane
								// id makes the Add call throw, and that is logged here too.
								RemoteUser remoteUser = new RemoteUser();
								remoteUser.FirstName = firstName;
								remoteUser.LastName = lastName;
								remoteUser.UserName = userName;
								remoteUser.EmailAddress = emailAddress;
								remoteUser.Active = true;
								remoteUser.Approved = true;
								remoteUser.Admin = false;
								// userId is overwritten with each newly created Spira user. The
								// mapping below then pairs the Octane id with that new id.
								userId = spiraClient.User_Create(credentials, remoteUser, Utils.GeneratePassword(),
									"What was my default email address?", emailAddress, newProjectId, PROJECT_ROLE_ID).UserId.Value;
								streamWriter.WriteLine("Added user: " + userName);
							}

							//Add a mapping reference so that we can map the Octane data items to the Spira user IDs
							usersMapping.Add(octaneUserId, userId);
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Error: Unable to import Octane user '" + userName
								+ "' due to error: " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
						}
					}
				}
				else
				{
					streamWriter.WriteLine("Error: Unable to import Octane users as returned object was null");
				}
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane users - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}

		/// <summary>
		/// Imports the various releases in Octane - into Spira
		/// </summary>
		private void ImportReleases()
		{
			try
			{
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);

				//Full Releases
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.Release> octaneReleasesList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.Release>(context);
				if (octaneReleasesList != null && octaneReleasesList.data != null)
				{
					foreach (Release octaneRelease in octaneReleasesList.data)
					{
						try
						{
							string octaneReleaseId = octaneRelease.Id;

							//Add any required properties to the remote object
							RemoteRelease remoteRelease = new RemoteRelease();
							remoteRelease.ProjectId = this.newProjectId;
							remoteRelease.StartDate = octaneRelease.StartDate;
							remoteRelease.EndDate = octaneRelease.EndDate;
							// The version number holds the Octane id, which keeps each Spira
							// release traceable to its source item.
							remoteRelease.VersionNumber = octaneReleaseId;
							remoteRelease.ResourceCount = 1;
							remoteRelease.ReleaseTypeId = 1;
							remoteRelease.ReleaseStatusId = 2;
							if (String.IsNullOrEmpty(octaneRelease.Name))
							{
								remoteRelease.Name = "Unknown (Null)";
							}
							else
							{
								remoteRelease.Name = octaneRelease.Name;
							}

							//Add to Spira
							int newReleaseId = spiraClient.Release_Create(credentials, remoteRelease, null).ReleaseId.Value;
							streamWriter.WriteLine("Added release: " + octaneRelease.Id);

							//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
							if (!this.releaseMapping.ContainsKey(octaneReleaseId))
							{
								// If an Octane id repeats, the first Spira id is kept. The later
								// duplicate is still created in Spira but is not mapped.
								this.releaseMapping.Add(octaneReleaseId, newReleaseId);
							}
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Ignoring Octane release: " + octaneRelease.Id + " due to error: " + exception.Message);
						}
					}
				}

				//Milestones
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.Milestone> octaneMilestonesList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.Milestone>(context);
				if (octaneMilestonesList != null && octaneMilestonesList.data != null)
				{
					foreach (Milestone octaneMilestone in octaneMilestonesList.data)
					{
						try
						{
							string octaneMilestoneId = octaneMilestone.Id;

							//Add any required properties to the remote object
							RemoteRelease remoteRelease = new RemoteRelease();
							remoteRelease.ProjectId = this.newProjectId;
							remoteRelease.Description = octaneMilestone.Description;
							remoteRelease.StartDate = octaneMilestone.Date;	//No start date so use date
							remoteRelease.EndDate = octaneMilestone.Date;
							remoteRelease.VersionNumber = octaneMilestoneId;
							remoteRelease.ResourceCount = 1;
							// Milestones differ from full releases only by type id 2 (full
							// releases use 1, sprints 3) and by a span of a single day.
							remoteRelease.ReleaseTypeId = 2;
							remoteRelease.ReleaseStatusId = 2;
							if (String.IsNullOrEmpty(octaneMilestone.Name))
							{
								remoteRelease.Name = "Unknown (Null)";
							}
							else
							{
								remoteRelease.Name = octaneMilestone.Name;
							}

							//Check if there is a parent release - if so use it's Spira Release ID
							int? parentReleaseId = null;
							// Full releases are imported earlier in this method, so releaseMapping
							// is already filled. A milestone whose release was skipped or failed
							// gets a null parent and is created at the top level.
							if (octaneMilestone.Release != null && this.releaseMapping.ContainsKey(octaneMilestone.Release.Id))
							{
								parentReleaseId = this.releaseMapping[octaneMilestone.Release.Id];
							}

							//Add to Spira
							int newMilestoneId = spiraClient.Release_Create(credentials, remoteRelease, parentReleaseId).ReleaseId.Value;
							streamWriter.WriteLine("Added milestone: " + octaneMilestone.Id);

							//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
							if (!this.releaseMilestoneMapping.ContainsKey(octaneMilestoneId))
							{
								this.releaseMilestoneMapping.Add(octaneMilestoneId, newMilestoneId);
							}
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Ignoring Octane milestone: " + octaneMilestone.Id + " due to error: " + exception.Message);
						}
					}
				}

				//Sprints
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.Sprint> octaneSprintsList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.Sprint>(context);
				if (octaneSprintsList != null && octaneSprintsList.data != null)
				{
					foreach (Sprint octaneSprint in octaneSprintsList.data)
					{
						try
						{
							string octaneSprintId = octaneSprint.Id;

							//Add any required properties to the remote object
							RemoteRelease remoteRelease = new RemoteRelease();
							remoteRelease.ProjectId = this.newProjectId;
							remoteRelease.StartDate = octaneSprint.StartDate;
							remoteRelease.EndDate = octaneSprint.EndDate;
							remoteRelease.VersionNumber = octaneSprintId;
							remoteRelease.ResourceCount = 1;
							remoteRelease.ReleaseTypeId = 3;
							remoteRelease.ReleaseStatusId = 2;
							if (String.IsNullOrEmpty(octaneSprint.Name))
							{
								remoteRelease.Name = "Unknown (Null)";
							}
							else
							{
								remoteRelease.Name = octaneSprint.Name;
							}

							//Check if there is a parent release - if so use it's Spira Release ID
							int? parentReleaseId = null;
							// This uses the same rule as milestones. It relies on full releases
							// having been imported first in this method, and falls back to a
							// top-level sprint when the parent is unmapped.
							if (octaneSprint.Release != null && this.releaseMapping.ContainsKey(octaneSprint.Release.Id))
							{
								parentReleaseId = this.releaseMapping[octaneSprint.Release.Id];
							}

							//Add to Spira
							int newSprintId = spiraClient.Release_Create(credentials, remoteRelease, parentReleaseId).ReleaseId.Value;
							streamWriter.WriteLine("Added sprint: " + octaneSprint.Id);

							//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
							if (!this.releaseSprintMapping.ContainsKey(octaneSprintId))
							{
								this.releaseSprintMapping.Add(octaneSprintId, newSprintId);
							}
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Ignoring Octane sprint: " + octaneSprint.Id + " due to error: " + exception.Message);
						}
					}
				}
			}
			//Log exceptions
			catch (Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane releases - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}

		/// <summary>
		/// Iterates through each requirement and imports them to their new location in Spira
		/// </summary>
		private void ImportRequirements(RemoteRequirementType[] remoteRequirementTypes)
		{
			try
			{
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.Requirement> octaneRequirementList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.Requirement>(context);
				if (octaneRequirementList != null && octaneRequirementList.data != null)
				{
					foreach (MicroFocus.Adm.Octane.Api.Core.Entities.Requirement octaneRequirement in octaneRequirementList.data)
					{
						try
						{
							string octaneRequirementId = octaneRequirement.Id;

							//Add any required properties to the remote object
							RemoteRequirement remoteRequirement = new RemoteRequirement();
							remoteRequirement.ProjectId = this.newProjectId;
							if (String.IsNullOrEmpty(octaneRequirement.Name))
							{
								remoteRequirement.Name = "Unknown (Null)";
							}
							else
							{
								remoteRequirement.Name = octaneRequirement.Name;
							}
							// The author is set only when the Octane author was imported as a
							// user. Otherwise AuthorId is left unset.
							if (octaneRequirement.Author != null && this.usersMapping.ContainsKey(octaneRequirement.Author.Id))
							{
								remoteRequirement.AuthorId = this.usersMapping[octaneRequirement.Author.Id];
							}

							//Map the requirement types
							if (octaneRequirement.SubType == MicroFocus.Adm.Octane.Api.Core.Entities.Requirement.SUBTYPE_FOLDER)
							{
								// "Folder", "Document" and "Requirement" are the types ImportData
								// adds to the template before this runs.
								RemoteRequirementType remoteRequirementType = remoteRequirementTypes.FirstOrDefault(t => t.Name == "Folder");
								if (remoteRequirementType != null)
								{
									remoteRequirement.RequirementTypeId = remoteRequirementType.RequirementTypeId;
								}
							}
							else if (octaneRequirement.SubType == MicroFocus.Adm.Octane.Api.Core.Entities.Requirement.SUBTYPE_DOCUMENT)
							{
								RemoteRequirementType remoteRequirementType = remoteRequirementTypes.FirstOrDefault(t => t.Name == "Document");
								if (remoteRequirementType != null)
								{
									remoteRequirement.RequirementTypeId = remoteRequirementType.RequirementTypeId;
								}
							}
							else
							{
								RemoteRequirementType remoteRequirementType = remoteRequirementTypes.FirstOrDefault(t => t.Name == "Requirement");
								if (remoteRequirementType != null)
								{
									remoteRequirement.RequirementTypeId = remoteRequirementType.RequirementTypeId;
								}
							}

							//Check if there is a parent release - if so use it's Spira Release ID
							if (octaneRequirement.Release != null && this.releaseMapping.ContainsKey(octaneRequirement.Release.Id))
							{
								remoteRequirement.ReleaseId = this.releaseMapping[octaneRequirement.Release.Id];
							}

							//Add to Spira
							int newRequirementId = spiraClient.Requirement_Create1(credentials, remoteRequirement, -100).RequirementId.Value;
							streamWriter.WriteLine("Added requirement: " + octaneRequirement.Id);

							//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
							if (!this.requirementMapping.ContainsKey(octaneRequirementId))
							{
								this.requirementMapping.Add(octaneRequirementId, newRequirementId);
							}

							//Now we need to import any comments / attachments that are attached to this item
							ProcessOctaneItemComments(octaneRequirement, Utils.ArtifactType.Requirement, newRequirementId);
							// The comment and attachment handlers have empty bodies, so neither
							// comments nor attachments reach Spira.
							ProcessOctaneItemAttachments(octaneRequirement, Utils.ArtifactType.Requirement, newRequirementId);
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Ignoring Octane requirement: " + octaneRequirement.Id + " due to error: " + exception.Message);
						}
					}
				}

				//Now Work Items
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.WorkItem> octaneWorkItemList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.WorkItem>(context);
				if (octaneWorkItemList != null && octaneWorkItemList.data != null)
				{
					foreach (MicroFocus.Adm.Octane.Api.Core.Entities.WorkItem octaneWorkItem in octaneWorkItemList.data)
					{
						//We need to only import a subset of the defects into Spira as requirements, the rest if will import as incidents
						if (octaneWorkItem.SubType == "story" || octaneWorkItem.SubType == "quality_story" || octaneWorkItem.SubType == "feature" || octaneWorkItem.SubType == "epic")
						{
							// These four subtypes must stay identical to the exclusion list in
							// ImportIncidents. That keeps every work item going to exactly one
							// side: requirement or incident.
							try
							{
								string octaneRequirementId = octaneWorkItem.Id;

								//Add any required properties to the remote object
								RemoteRequirement remoteRequirement = new RemoteRequirement();
								remoteRequirement.ProjectId = this.newProjectId;
								if (String.IsNullOrEmpty(octaneWorkItem.Name))
								{
									remoteRequirement.Name = "Unknown (Null)";
								}
								else
								{
									remoteRequirement.Name = octaneWorkItem.Name;
								}
								if (octaneWorkItem.Author != null && this.usersMapping.ContainsKey(octaneWorkItem.Author.Id))
								{
									remoteRequirement.AuthorId = this.usersMapping[octaneWorkItem.Author.Id];
								}
								remoteRequirement.Description = octaneWorkItem.Description;

								//Map the requirement types
								if (octaneWorkItem.SubType == "story")
								{
									// "User Story" is not among the types ImportData adds. It is
									// found only if the template already has it.
									RemoteRequirementType remoteRequirementType = remoteRequirementTypes.FirstOrDefault(t => t.Name == "User Story");
									if (remoteRequirementType != null)
									{
										remoteRequirement.RequirementTypeId = remoteRequirementType.RequirementTypeId;
									}
								}
								else if (octaneWorkItem.SubType == "epic")
								{
									RemoteRequirementType remoteRequirementType = remoteRequirementTypes.FirstOrDefault(t => t.Name == "Epic");
									if (remoteRequirementType != null)
									{
										remoteRequirement.RequirementTypeId = remoteRequirementType.RequirementTypeId;
									}
								}
								else if (octaneWorkItem.SubType == "feature")
								{
									RemoteRequirementType remoteRequirementType = remoteRequirementTypes.FirstOrDefault(t => t.Name == "Feature");
									if (remoteRequirementType != null)
									{
										remoteRequirement.RequirementTypeId = remoteRequirementType.RequirementTypeId;
									}
								}
								else if (octaneWorkItem.SubType == "quality_story")
								{
									RemoteRequirementType remoteRequirementType = remoteRequirementTypes.FirstOrDefault(t => t.Name == "Quality");
									if (remoteRequirementType != null)
									{
										remoteRequirement.RequirementTypeId = remoteRequirementType.RequirementTypeId;
									}
								}

								//Check if there is a parent release - if so use it's Spira Release ID
								if (octaneWorkItem.Release != null && this.releaseMapping.ContainsKey(octaneWorkItem.Release.Id))
								{
									remoteRequirement.ReleaseId = this.releaseMapping[octaneWorkItem.Release.Id];
								}

								//Add to Spira
								int newRequirementId = spiraClient.Requirement_Create1(credentials, remoteRequirement, -100).RequirementId.Value;
								streamWriter.WriteLine("Added work item: " + octaneRequirementId);

								//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
								if (!this.requirementWorkItemMapping.ContainsKey(octaneRequirementId))
								{
									// Work items are kept apart from requirementMapping. This lets
									// ImportAssociations tell a requirement parent from a
									// work-item parent, and lets tasks link only to work items.
									this.requirementWorkItemMapping.Add(octaneRequirementId, newRequirementId);
								}

								//Now we need to import any comments / attachments that are attached to this item
								ProcessOctaneItemComments(octaneWorkItem, Utils.ArtifactType.Requirement, newRequirementId);
								ProcessOctaneItemAttachments(octaneWorkItem, Utils.ArtifactType.Requirement, newRequirementId);

							}
							catch (Exception exception)
							{
								//Ignore any exceptions
								streamWriter.WriteLine("Ignoring Octane work item: " + octaneWorkItem.Id + " due to error: " + exception.Message);
							}
						}
					}
				}
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane requirements - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}

		/// <summary>
		/// Imports the test runs from Octane and adds to Spira as automated test runs
		/// </summary>
		private void ImportTestRuns()
		{
			try
			{
				//Create the context object with the project and shared space ID
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);
				
				//We can't get the runs via the SDK so we need to use the NonGenericsEntityService
				//to query the runs linked to each imported test by its ID
				foreach (KeyValuePair<string, int> testCaseMapEntry in this.testCaseMapping)
				{
					// Only tests already mapped are visited. Runs of tests that were skipped or
					// failed on import are never queried.
					string octaneTestCaseId = testCaseMapEntry.Key;
					int spiraTestCaseId = testCaseMapEntry.Value;

					//Query all the entities
					string queryEntityType = MicroFocus.Adm.Octane.Api.Core.Services.Core.EntityTypeRegistry.GetInstance().GetCollectionName(typeof(Run));
					// This matches manual and automated runs that either belong directly to this
					// test or belong to a test whose covered_manual_test is this test. The test id
					// is spliced in as text, e.g. id 1001 gives "...{id=1001}...".
					string queryFilter = "((subtype+IN+'run_manual','run_automated');((test={(covered_manual_test={id="
						+ octaneTestCaseId + "})})||(test={id=" + octaneTestCaseId + "})))";
					// Only the ID field is requested. Each run is then fetched in full by id
					// below, so there is one extra Octane call per run.
					EntityListResult<BaseEntity> octaneRunsList = nonGenericsEntityService.Get(context, queryEntityType, queryFilter, BaseEntity.ID_FIELD);
					if (octaneRunsList != null && octaneRunsList.data != null)
					{
						foreach (BaseEntity octaneRunBaseEntity in octaneRunsList.data)
						{
							try
							{
								//We need to get the typed object version
								Run octaneRun = this.entityService.GetById<Run>(context, octaneRunBaseEntity.Id, null);
								// A failure fetching or importing one run is logged, and the loop
								// moves on to the next run.
								this.ImportTestRun(octaneRun, spiraTestCaseId);
							}
							catch (Exception exception)
							{
								//Ignore any exceptions
								streamWriter.WriteLine("Ignoring Octane run: " + octaneRunBaseEntity.Id + " due to error: " + exception.Message);
							}
						}
					}
				}
			}
			//Log exceptions
			catch (Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane runs - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}

		/// <summary>
		/// Imports an individual test run from Octane and adds to Spira
		/// </summary>
		/// <param name="octaneRun">The Octane test run to import</param>
		/// <param name="spiraTestCaseId">The test case the run is linked to in Spira</param>
		private void ImportTestRun(Run octaneRun, int spiraTestCaseId)
		{
			string octaneTestRunId = octaneRun.Id;

			//First record the test run in Spira
			RemoteAutomatedTestRun remoteTestRun = new RemoteAutomatedTestRun();
			remoteTestRun.ProjectId = this.newProjectId;
			remoteTestRun.Name = octaneRun.Name;
			remoteTestRun.TestCaseId = spiraTestCaseId;
			remoteTestRun.ExecutionStatusId = Utils.ConvertExecutionStatus(octaneRun.Status);
			// Both dates default to the import time. They are replaced only when Octane reports a
			// start time.
			remoteTestRun.StartDate = DateTime.UtcNow;
			remoteTestRun.EndDate = DateTime.UtcNow;

			//Work out the executrion time based on the start time and duration
			if (octaneRun.Started != null)
			{
				remoteTestRun.StartDate = octaneRun.Started.Value;
				if (octaneRun.Duration != null)
				{
					// Duration is taken as milliseconds. For example, a start of 10:00:00 with a
					// duration of 90000 gives an end of 10:01:30.
					remoteTestRun.EndDate = octaneRun.Started.Value.AddMilliseconds(octaneRun.Duration.Value);
				}
				else
				{
					// With a start but no duration, the run is recorded as taking zero time.
					remoteTestRun.EndDate = octaneRun.Started.Value;
				}
			}

			//Populate some of the other fields
			remoteTestRun.TestRunTypeId = 2;	//Automated
			// Run results are recorded as plain-text automated runs. The Octane status goes into
			// the runner fields, because there is no step-level detail.
			remoteTestRun.TestRunFormatId = 1;	//Plain Text
			remoteTestRun.RunnerName = "Octane Importer";
			remoteTestRun.RunnerTestName = octaneRun.Name;
			remoteTestRun.RunnerStackTrace = octaneRun.Status;
			remoteTestRun.RunnerMessage = "Status: " + octaneRun.Status;

			//Add to Spira
			try
			{
				//Add to Spira
				remoteTestRun = spiraClient.TestRun_RecordAutomated1(credentials, remoteTestRun);
				// A null result is logged and the run is left unmapped, so the run count in the
				// summary excludes it.
				if (remoteTestRun == null)
				{
					//Output Error
					this.streamWriter.WriteLine("Error recording test run " + octaneTestRunId + " in Spira: Null remoteTestRun");
				}
				else
				{
					int newTestRunId = remoteTestRun.TestRunId.Value;

					//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
					if (!this.testRunMapping.ContainsKey(octaneTestRunId))
					{
						// The test run is mapped only after Spira returns an id.
						this.testRunMapping.Add(octaneTestRunId, newTestRunId);
					}

					//Now we need to deal with any attached comments / attachments of the test run
					this.ProcessOctaneItemAttachments(octaneRun, Utils.ArtifactType.TestRun, newTestRunId);

					//Output to console
					this.streamWriter.WriteLine("Added Spira test run TR" + newTestRunId + " for result with status: " + remoteTestRun.ExecutionStatusId);
				}
			}
			catch (Exception exception)
			{
				//Output to console
				this.streamWriter.WriteLine("Error recording test run " + octaneTestRunId + " in Spira: " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}

		}

		/// <summary>
		/// Imports the various incidents in Octane - into Spira
		/// </summary>
		private void ImportIncidents(RemoteIncidentType[] remoteIncidentTypes)
		{
			try
			{
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);
				EntityListResult<WorkItem> octaneWorkItemsList = entityService.Get<WorkItem>(context);
				if (octaneWorkItemsList != null && octaneWorkItemsList.data != null)
				{
					foreach (MicroFocus.Adm.Octane.Api.Core.Entities.WorkItem octaneWorkItem in octaneWorkItemsList.data)
					{
						//We need to only import the defects (and other misc items) into Spira as incidents, the rest if will import as requirements
						if (octaneWorkItem.SubType != "story"  && octaneWorkItem.SubType != "quality_story" && octaneWorkItem.SubType != "feature" && octaneWorkItem.SubType != "epic")
						{
							// This is the complement of the subtype list in ImportRequirements. A
							// subtype added there must be removed here, or the work item is
							// imported twice.
							try
							{
								string octaneIncidentId = octaneWorkItem.Id;

								//Add any required properties to the remote object
								RemoteIncident remoteIncident = new RemoteIncident();
								remoteIncident.ProjectId = this.newProjectId;
								if (String.IsNullOrEmpty(octaneWorkItem.Name))
								{
									remoteIncident.Name = "Unknown (Null)";
								}
								else
								{
									remoteIncident.Name = octaneWorkItem.Name;
								}
								if (octaneWorkItem.Author != null && this.usersMapping.ContainsKey(octaneWorkItem.Author.Id))
								{
									remoteIncident.OpenerId = this.usersMapping[octaneWorkItem.Author.Id];
								}

								//Handle defects
								if (octaneWorkItem is Defect)
								{
									Defect octaneDefect = (Defect)octaneWorkItem;
									// For defects, the detecting user replaces the author set just
									// above as the opener, when that user is mapped.
									if (octaneDefect.DetectedBy != null && this.usersMapping.ContainsKey(octaneDefect.DetectedBy.Id))
									{
										remoteIncident.OpenerId = this.usersMapping[octaneDefect.DetectedBy.Id];
									}
								}

								// A blank description is replaced with fixed text rather than sent
								// empty.
								if (String.IsNullOrEmpty(octaneWorkItem.Description))
								{
									remoteIncident.Description = "Empty Description";
								}
								else
								{
									remoteIncident.Description = octaneWorkItem.Description;
								}

								//Map the different defect types to Spira
								RemoteIncidentType remoteIncidentType = remoteIncidentTypes.FirstOrDefault(t => t.Name == octaneWorkItem.SubType);
								// The Spira incident type is matched by exact, case-sensitive
								// equality with the Octane subtype string. With no match,
								// IncidentTypeId stays unset and Spira applies whatever it does
								// for a missing type.
								if (remoteIncidentType != null)
								{
									remoteIncident.IncidentTypeId = remoteIncidentType.IncidentTypeId;
								}

								//Check if there is a parent release - if so use it's Spira Release ID
								if (octaneWorkItem.Release != null && this.releaseMapping.ContainsKey(octaneWorkItem.Release.Id))
								{
									remoteIncident.DetectedReleaseId = this.releaseMapping[octaneWorkItem.Release.Id];
								}

								//Add to Spira
								try
								{
									remoteIncident = spiraClient.Incident_Create(credentials, remoteIncident);
								}
								catch (System.ServiceModel.FaultException<ValidationFaultMessage> faultException)
								{
									//Output Error
									string validation = "";
									ValidationFaultMessage faultMessage = faultException.Detail;

									// The fault's summary and each field-level message are
									// collected into one log line, in the form "Field=Message",
									// one per line.
									validation = faultMessage.Summary + ": \n";
									foreach (ValidationFaultMessageItem vfmi in faultMessage.Messages)
									{
										validation += vfmi.FieldName + "=" + vfmi.Message + " \n";
									}
									streamWriter.WriteLine("*ERROR*: Error Adding work item " + octaneIncidentId + " to Spira (" + validation + ")\n" + faultException.StackTrace);
									return;
								}
								catch (Exception exception)
								{
									streamWriter.WriteLine("*ERROR*: Error Adding work item " + octaneIncidentId + " to Spira (" + exception.Message + ")\n" + exception.StackTrace);
									return;
								}
								streamWriter.WriteLine("Successfully added work item " + octaneIncidentId + " to Spira\n");

								//Import to Spira
								int newIncidentId = remoteIncident.IncidentId.Value;

								//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
								if (!this.incidentMapping.ContainsKey(octaneIncidentId))
								{
									this.incidentMapping.Add(octaneIncidentId, newIncidentId);
								}

								//Now we need to import any comments / attachments that are attached to this item
								ProcessOctaneItemComments(octaneWorkItem, Utils.ArtifactType.Incident, newIncidentId);
								ProcessOctaneItemAttachments(octaneWorkItem, Utils.ArtifactType.Incident, newIncidentId);
							}
							catch (Exception exception)
							{
								//Ignore any exceptions
								streamWriter.WriteLine("Ignoring Octane work item: " + octaneWorkItem.Id + " due to error: " + exception.Message);
							}
						}
					}
				}
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane work items - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}

		/// <summary>
		/// Imports the various tasks in Octane - into Spira
		/// </summary>
		private void ImportTasks()
		{
			try
			{
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.Task> octaneTasksList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.Task>(context);
				if (octaneTasksList != null && octaneTasksList.data != null)
				{
					foreach (MicroFocus.Adm.Octane.Api.Core.Entities.Task octaneTask in octaneTasksList.data)
					{
						try
						{
							string octaneTaskId = octaneTask.Id;

							//Add any required properties to the remote object
							RemoteTask remoteTask = new RemoteTask();
							remoteTask.ProjectId = this.newProjectId;
							if (String.IsNullOrEmpty(octaneTask.Name))
							{
								remoteTask.Name = "Unknown (Null)";
							}
							else
							{
								remoteTask.Name = octaneTask.Name;
							}

							//Handle estimated, invested and remaining efforts (in minutes)
							if (octaneTask.EstimatedHours != null)
							{
								// Octane hours become Spira minutes. For example, 2 estimated
								// hours is stored as 120.
								remoteTask.EstimatedEffort = octaneTask.EstimatedHours.Value * 60;
							}
							if (octaneTask.InvestedHours != null)
							{
								remoteTask.ActualEffort = octaneTask.InvestedHours.Value * 60;
							}
							if (octaneTask.RemainingHours != null)
							{
								remoteTask.RemainingEffort = octaneTask.RemainingHours.Value * 60;
							}

							//Add a link to any parent requirement (story)
							if (octaneTask.Story != null && this.requirementWorkItemMapping.ContainsKey(octaneTask.Story.Id))
							{
								// Only stories imported as work-item requirements can be linked. A
								// task whose story is unmapped is created with no requirement.
								remoteTask.RequirementId = this.requirementWorkItemMapping[octaneTask.Story.Id];
							}

							//Default to not started
							remoteTask.TaskStatusId = 1;

							//Add to Spira
							try
							{
								remoteTask = spiraClient.Task_Create(credentials, remoteTask);
							}
							catch (System.ServiceModel.FaultException<ValidationFaultMessage> faultException)
							{
								//Output Error
								string validation = "";
								ValidationFaultMessage faultMessage = faultException.Detail;

								validation = faultMessage.Summary + ": \n";
								foreach (ValidationFaultMessageItem vfmi in faultMessage.Messages)
								{
									validation += vfmi.FieldName + "=" + vfmi.Message + " \n";
								}
								streamWriter.WriteLine("*ERROR*: Error Adding task " + octaneTaskId + " to Spira (" + validation + ")\n" + faultException.StackTrace);
								return;
							}
							catch (Exception exception)
							{
								streamWriter.WriteLine("*ERROR*: Error Adding task " + octaneTaskId + " to Spira (" + exception.Message + ")\n" + exception.StackTrace);
								return;
							}
							streamWriter.WriteLine("Successfully added task " + octaneTaskId + " to Spira\n");

							//Import to Spira
							int newTaskId = remoteTask.TaskId.Value;

							//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
							if (!this.taskMapping.ContainsKey(octaneTaskId))
							{
								this.taskMapping.Add(octaneTaskId, newTaskId);
							}

							//Now we need to import any comments / attachments that are attached to this item
							ProcessOctaneItemComments(octaneTask, Utils.ArtifactType.Task, newTaskId);
							ProcessOctaneItemAttachments(octaneTask, Utils.ArtifactType.Task, newTaskId);
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Ignoring Octane task: " + octaneTask.Id + " due to error: " + exception.Message);
						}
					}
				}
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane tasks - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}

		/// <summary>
		/// Imports the various test sets in Octane - into Spira
		/// </summary>
		private void ImportTestSets()
		{
			try
			{
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);
				EntityListResult<TestSuite> octaneSuitesList = entityService.Get<TestSuite>(context);
				if (octaneSuitesList != null && octaneSuitesList.data != null)
				{
					foreach (TestSuite octaneSuite in octaneSuitesList.data)
					{
						try
						{
							string octaneSuiteId = octaneSuite.Id;

							//Add any required properties to the remote object
							RemoteTestSet remoteTestSet = new RemoteTestSet();
							remoteTestSet.Name = octaneSuite.Name;
							remoteTestSet.ProjectId = newProjectId;
							remoteTestSet.TestSetFolderId = null;
							remoteTestSet.CreationDate = DateTime.UtcNow;
							remoteTestSet.TestSetStatusId = 1; //Not Started
							remoteTestSet.TestRunTypeId = 1; //Manual
							remoteTestSet.PlannedDate = null;

							//Add to Spira
							int newTestSetId = spiraClient.TestSet_Create(credentials, remoteTestSet).TestSetId.Value;
							streamWriter.WriteLine("Added test suite: " + octaneSuiteId + "as test set TX:" + newTestSetId.ToString());

							//Add a mapping reference so that we can map the Octane data items to the Spira user IDs
							if (!this.testSetMapping.ContainsKey(octaneSuiteId))
							{
								this.testSetMapping.Add(octaneSuiteId, newTestSetId);
							}

							//Now we need to get the mappings of the test sets and the test cases.
							string queryEntityType = "test_suite_link_to_tests";
							// Links whose test is null are excluded in the filter. That way the
							// cast of the "test" field below always has a value to read.
							string queryId = "(test_suite={id=" + octaneSuiteId + "};!test={null})";
							// Only the "test" field of each link is requested, which is all that
							// is needed to find the mapped test case.
							EntityListResult<BaseEntity> octaneMappingsList = nonGenericsEntityService.Get(context, queryEntityType, queryId, "test");
							if (octaneMappingsList != null && octaneMappingsList.data != null)
							{
								foreach (BaseEntity octaneMapping in octaneMappingsList.data)
								{
									// The "test" field is read as an entity, and only its id is
									// used.
									string testCaseId = ((BaseEntity)octaneMapping.GetValue("test")).Id;
									// Tests that were not imported are skipped silently. With
									// test-case import disabled, every set is created empty.
									if (this.testCaseMapping.ContainsKey(testCaseId))
									{
										int newTestCaseId = this.testCaseMapping[testCaseId];
										try
										{
											RemoteTestSetTestCaseMapping newTestSetMapping = new RemoteTestSetTestCaseMapping();
											newTestSetMapping.TestSetId = newTestSetId;
											newTestSetMapping.TestCaseId = newTestCaseId;
											newTestSetMapping.Position = null;

											// Only the first returned mapping is kept. A failure
											// for one test case is logged and the other test cases
											// of the set are still added.
											newTestSetMapping = spiraClient.TestSet_AddTestMapping(credentials, newProjectId, newTestSetMapping, null, null, null)[0];
										}
										catch (Exception exception)
										{
											streamWriter.WriteLine(string.Format("*Warning*: Unable to add test case TC:{0} to test set TX:{1} in Spira due to error: {2}", newTestCaseId, newTestSetId, exception.Message));
										}
									}
								}
							}
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Ignoring Octane test suites: " + octaneSuite.Id + " due to error: " + exception.Message);
						}
					}
				}
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane test suites - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}


		/// <summary>
		/// Imports the data from the various Octane artifacts into Spira
		/// </summary>
		public void ImportData()
		{
			//Create the log file on the desktop
			string filename = "Spira_AlmOctane_Import_" + octaneWorkspaceId + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";
			// The timestamp in the name goes down to the second, so separate runs get separate
			// files. A second run within the same second overwrites the first.
			string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), filename);
			// The log file is created outside the try. If it cannot be created, the exception
			// reaches the caller and the progress form is not notified.
			streamWriter = File.CreateText(path);
			try
			{
				streamWriter.WriteLine("Starting import at: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());

				//Initialize the mapping dictionaries
				testCaseMapping = new Dictionary<string, int>();
				testStepMapping = new Dictionary<string, int>();
				usersMapping = new Dictionary<string, int>();
				testSetMapping = new Dictionary<string, int>();
				requirementWorkItemMapping = new Dictionary<string, int>();
				requirementMapping = new Dictionary<string, int>();
				incidentMapping = new Dictionary<string, int>();
				releaseMapping = new Dictionary<string, int>();
				releaseMilestoneMapping = new Dictionary<string, int>();
				releaseSprintMapping = new Dictionary<string, int>();
				taskMapping = new Dictionary<string, int>();

				//Connect to Spira
				streamWriter.WriteLine("Connecting to Spira...");
				spiraClient = new SoapServiceClient();
				// The service version is part of the address. SpiraUrl must not end with a slash,
				// or the path gets a doubled separator.
				string url = Settings.Default.SpiraUrl + "/Services/v7_0/SoapService.svc";
				spiraClient.Endpoint.Address = new System.ServiceModel.EndpointAddress(url);
				// The endpoint's binding must be a BasicHttpBinding. Any other binding throws
				// here, and the outer catch reports it as an import error.
				BasicHttpBinding httpBinding = (BasicHttpBinding)spiraClient.Endpoint.Binding;
				this.ConfigureBinding(httpBinding, spiraClient.Endpoint.Address.Uri);

				//Handle the service responses which might be very long XML files
				foreach (System.ServiceModel.Description.OperationDescription op in spiraClient.Endpoint.Contract.Operations)
				{
					// Operations without a data-contract serializer behavior are left unchanged.
					// Only those that have one get the item limit raised.
					System.ServiceModel.Description.DataContractSerializerOperationBehavior dataContractBehavior =
						op.Behaviors.Find<System.ServiceModel.Description.DataContractSerializerOperationBehavior>();
					if (dataContractBehavior != null)
					{
						// Raising MaxItemsInObjectGraph is needed alongside the binding quotas.
						// Otherwise responses with many objects fail to deserialize even when they
						// fit within the byte limits.
						dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
					}
				}

				//Authenticate
				credentials = spiraClient.Connection_Authenticate1(Settings.Default.SpiraUserName, Settings.Default.SpiraPassword,
					"JamaImporter");
				// The writer is closed on every exit path: here, at the end of a successful run,
				// and in the outer catch.
				if (credentials == null)
				{
					//Output Error
					string errorMessage = "Failed to authenticate with Spira using login: '" + Settings.Default.SpiraUserName + "' so terminating import!";
					streamWriter.WriteLine(errorMessage);
					streamWriter.Close();
					progressForm.ProgressForm_OnError(errorMessage);
					return;
				}

				// Declare variables here for re-use during the import

				// Incident and requirement types, required for further import, this is project metadata
				RemoteIncidentType[] remoteIncidentTypes;
				RemoteRequirementType[] remoteRequirementTypes;

				// Test case types, required for further import, this is project metadata
				RemoteTestCaseType[] remoteTestCaseTypes;

				//
				// Connect to the Octane client
				//
				restConnector = new RestConnector();
				var authStrategy = new LwssoAuthenticationStrategy(
					new UserPassConnectionInfo(Settings.Default.OctaneUserName, Settings.Default.OctanePassword));

				//Permits self-signed certificates on the Octane server
				NetworkSettings.IgnoreServerCertificateValidation();

				// The connector's internal awaits are told not to resume on a captured
				// synchronization context. This class blocks on those calls, and resuming on a
				// context owned by the blocked thread could hang the import.
				RestConnector.AwaitContinueOnCapturedContext = false;

				//Connect to the service
				var connectionResult = this.restConnector.Connect(Settings.Default.OctaneUrl, authStrategy);

				//Initialize the generic entity service that works with the known types
				this.entityService = new EntityService(this.restConnector);

				//Initialize the non-generic entity service
				this.nonGenericsEntityService = new NonGenericsEntityService(restConnector);

				//Check for connection success
				if (connectionResult)
				{
					streamWriter.WriteLine("Successfully Connected to ALM Octane. Continuing with Import.");
				}
				else
				{
					// Throwing sends control to the outer catch, which closes the log and reports
					// the error to the form. The entity services created above are left unused.
					streamWriter.WriteLine("**Failed** to Connect to ALM Octane. Aborting Import.");
					throw new ApplicationException("Import Aborted");
				}

				//****
				//Now we need to define the custom properties and other metadata in all our Spira entities
				//so that they can contain the data imported from Octane
				//****

				//First we create the new product (populating the new Spira product IDs)
				ImportProject();
				streamWriter.WriteLine("Created Product in Spira");

				//Then add the custom artifact types to Spira that we will need for the import, if not already present
				//(we intentionally place them first in the list as the administrator's default type is the first one in this list
				spiraClient.Requirement_AddType(credentials, newProjectTemplateId, new RemoteRequirementType() { Name = "Requirement", IsActive = true, IsDefault = false, IsSteps = false });
				spiraClient.Requirement_AddType(credentials, newProjectTemplateId, new RemoteRequirementType() { Name = "Document", IsActive = true, IsDefault = false, IsSteps = false });
				spiraClient.Requirement_AddType(credentials, newProjectTemplateId, new RemoteRequirementType() { Name = "Folder", IsActive = true, IsDefault = false, IsSteps = false });
				spiraClient.TestCase_AddType(credentials, newProjectTemplateId, new RemoteTestCaseType() { Name = "Manual", IsActive = true, IsDefault = false, IsExploratory = false, IsBdd = false });
				spiraClient.TestCase_AddType(credentials, newProjectTemplateId, new RemoteTestCaseType() { Name = "Automated", IsActive = true, IsDefault = false, IsExploratory = false, IsBdd = false });
				spiraClient.TestCase_AddType(credentials, newProjectTemplateId, new RemoteTestCaseType() { Name = "Gherkin", IsActive = true, IsDefault = false, IsExploratory = false, IsBdd = true });

				//Get the updated incident/requirement/test case types
				remoteIncidentTypes = spiraClient.Incident_RetrieveTypes(credentials, newProjectTemplateId);
				remoteRequirementTypes = spiraClient.Requirement_RetrieveTypes(credentials, newProjectTemplateId);
				remoteTestCaseTypes = spiraClient.TestCase_RetrieveTypes(credentials, newProjectTemplateId);

				//Everything is setup in Spira so we're ready for the import
				streamWriter.WriteLine("-----------------------------------------");
				streamWriter.WriteLine("Product and Metadata Successfully Created");
				streamWriter.WriteLine("-----------------------------------------");

				//Now import the artifacts
				int userId = -1;
				string passwordString = Utils.GeneratePassword();

				//We need to create an Octane user since there's no corresponding user in the source
				if (!Settings.Default.Users)
				{
					// With user import off, one placeholder account is created in the new project
					// with PROJECT_ROLE_ID. No Octane user is mapped, so imported items get no
					// author or opener from Octane.
					RemoteUser remoteUser = new RemoteUser();
					remoteUser.FirstName = "Octane";
					remoteUser.LastName = "User";
					remoteUser.UserName = "octaneuser";
					remoteUser.EmailAddress = "octaneuser@mycompany.com";
					remoteUser.Active = true;
					remoteUser.Approved = true;
					remoteUser.Admin = false;
					userId = spiraClient.User_Create(credentials, remoteUser, passwordString, "What was my default email address?",
						remoteUser.EmailAddress, newProjectId, PROJECT_ROLE_ID).UserId.Value;
				}
				else
				{
					//Insert the users import here since all the other objects need user IDs to map to
					ImportUsers(userId);
				}
				// Progress step 1 is reported only when users were imported. The steps run from 1
				// to 7, and test sets share step 5 with test runs.
				if (Settings.Default.Users)
				{
					streamWriter.WriteLine("-------------------------------------");
					streamWriter.WriteLine("Users Imported");
					streamWriter.WriteLine("-------------------------------------");
					progressForm.ProgressForm_OnProgressUpdate(1);
				}

				//Now import the releases
				if (Settings.Default.Releases)
				{
					// Releases come before requirements and incidents, because both look up
					// releaseMapping to set their release.
					this.ImportReleases();
				}
				streamWriter.WriteLine("-------------------------------------");
				streamWriter.WriteLine("Releases Imported");
				streamWriter.WriteLine("-------------------------------------");
				progressForm.ProgressForm_OnProgressUpdate(2);

				//Now import the Requirements
				if (Settings.Default.Requirements)
				{
					this.ImportRequirements(remoteRequirementTypes);
				}
				streamWriter.WriteLine("-------------------------------------");
				streamWriter.WriteLine("Requirements Imported");
				streamWriter.WriteLine("-------------------------------------");
				progressForm.ProgressForm_OnProgressUpdate(3);

				//Now import the test cases
				if (Settings.Default.TestCases)
				{
					// Test cases come before test sets and test runs. Both only handle Octane
					// tests that are already in testCaseMapping.
					this.ImportTestCases(remoteTestCaseTypes);
				}
				streamWriter.WriteLine("-------------------------------------");
				streamWriter.WriteLine("Test Cases Imported");
				streamWriter.WriteLine("-------------------------------------");
				progressForm.ProgressForm_OnProgressUpdate(4);

				//Next import the test sets/plan
				if (Settings.Default.TestSets)
				{
					this.ImportTestSets();
				}
				streamWriter.WriteLine("-------------------------------------");
				streamWriter.WriteLine("Test Suites Imported");
				streamWriter.WriteLine("-------------------------------------");

				//Next import the test runs
				if (Settings.Default.TestRuns)
				{
					this.ImportTestRuns();
				}
				streamWriter.WriteLine("-------------------------------------");
				streamWriter.WriteLine("Test Runs Imported");
				streamWriter.WriteLine("-------------------------------------");
				progressForm.ProgressForm_OnProgressUpdate(5);

				//Finally import the defects
				if (Settings.Default.Defects)
				{
					this.ImportIncidents(remoteIncidentTypes);
					streamWriter.WriteLine("-------------------------------------");
					streamWriter.WriteLine("Incidents Imported");
					streamWriter.WriteLine("-------------------------------------");
					// Tasks run after requirements, because the story link is resolved through
					// requirementWorkItemMapping. With requirements disabled, no task gets a
					// requirement.
					this.ImportTasks();
					streamWriter.WriteLine("-------------------------------------");
					streamWriter.WriteLine("Tasks Imported");
					streamWriter.WriteLine("-------------------------------------");
				}
				// Step 6 is reported even when defects and tasks are disabled.
				progressForm.ProgressForm_OnProgressUpdate(6);

				//***
				//Now with all the main artifacts imported, we
				//need to handle any associations between artifacts
				//***
				streamWriter.WriteLine("Importing item links and associations...");
				// Associations run last, because they need both requirement maps to be complete.
				// Parents imported after a child would otherwise be missed.
				this.ImportAssociations();
				streamWriter.WriteLine("-------------------------------------");
				streamWriter.WriteLine("Associations Imported");
				streamWriter.WriteLine("-------------------------------------");
				progressForm.ProgressForm_OnProgressUpdate(7);


				//All done!!!
				streamWriter.WriteLine("============================================================================================");
				streamWriter.WriteLine("Import completed at: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
				streamWriter.WriteLine(string.Format("Imported {0} users", this.usersMapping.Count));
				streamWriter.WriteLine(string.Format("Imported {0} releases", this.releaseMapping.Count));
				// This count comes from requirementWorkItemMapping, i.e. the work items imported
				// as requirements.
				streamWriter.WriteLine(string.Format("Imported {0} requirement folders", this.requirementWorkItemMapping.Count));
				streamWriter.WriteLine(string.Format("Imported {0} requirements", this.requirementMapping.Count));
				streamWriter.WriteLine(string.Format("Imported {0} test cases", this.testCaseMapping.Count));
				streamWriter.WriteLine(string.Format("Imported {0} test sets", this.testSetMapping.Count));
				streamWriter.WriteLine(string.Format("Imported {0} test runs", this.testRunMapping.Count));
				streamWriter.WriteLine(string.Format("Imported {0} incidents", this.incidentMapping.Count));
				streamWriter.WriteLine("============================================================================================");
				progressForm.ProgressForm_OnFinish();
				streamWriter.Close();
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("*ERROR* Occurred during Import: '" + exception.Message + "' at " + exception.Source + " (" + exception.StackTrace + ")");
				streamWriter.Close();
				progressForm.ProgressForm_OnError(exception);
			}
		}

		/// <summary>
		/// Iterates through each requirement and creates the parent requirements
		/// </summary>
		private void ImportAssociations()
		{
			try
			{
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);

				//Requirements
				if (Settings.Default.Requirements)
				{
					// The hierarchy is built only when requirement import is enabled. Both
					// requirement maps are empty otherwise.
					streamWriter.WriteLine("Importing Requirement - Requirement Hierarchy");
					foreach (KeyValuePair<string, int> requirementMapEntry in this.requirementMapping)
					{
						string octaneRequirementId = requirementMapEntry.Key;
						int spiraRequirementId = requirementMapEntry.Value;

						//Retrieve the requirement back from ALM Octane again to check for any parent links
						MicroFocus.Adm.Octane.Api.Core.Entities.Requirement octaneRequirement = this.entityService.GetById<MicroFocus.Adm.Octane.Api.Core.Entities.Requirement>(context, octaneRequirementId, null);
						// Each mapped requirement is fetched again from Octane, one call per item,
						// to read its parent.
						if (octaneRequirement != null)
						{
							//Does the requirement have a parent link?
							if (octaneRequirement.Parent != null)
							{
								//Make sure the parent is a requirement (not a work item)
								if (octaneRequirement.Parent.TypeName == "requirement")
								{
									// Parents that were not imported are ignored. The child stays
									// at the top level.
									if (this.requirementMapping.ContainsKey(octaneRequirement.Parent.Id))
									{
										int parentRequirementId = this.requirementMapping[octaneRequirement.Parent.Id];
										try
										{
											// Move is called before Indent. The indent acts on the
											// item's position after the move, which is what nests
											// it under the parent. A failure in either call is
											// logged and the item stays where it is.
											spiraClient.Requirement_Move(credentials, newProjectId, parentRequirementId, spiraRequirementId);
											spiraClient.Requirement_Indent(credentials, newProjectId, spiraRequirementId);
										}
										catch (Exception exception)
										{
											streamWriter.WriteLine(string.Format("*ERROR*: Error Importing RQ:{0} > RQ:{1} Hierarchy: {2}", parentRequirementId, spiraRequirementId, exception.Message));
										}
									}
								}
							}
						}
					}

					//Requirement Work Items
					streamWriter.WriteLine("Importing Requirement/Story - Story Hierarchy");
					// This loop re-fetches each work item imported as a requirement, so it can
					// read its parent the same way.
					foreach (KeyValuePair<string, int> requirementMapEntry in this.requirementWorkItemMapping)
					{
						string octaneRequirementId = requirementMapEntry.Key;
						int spiraRequirementId = requirementMapEntry.Value;

						//Retrieve the work item back from ALM Octane again to check for any parent links
						MicroFocus.Adm.Octane.Api.Core.Entities.WorkItem octaneRequirement = this.entityService.GetById<MicroFocus.Adm.Octane.Api.Core.Entities.WorkItem>(context, octaneRequirementId, null);
						if (octaneRequirement != null)
						{
							//Does the requirement have a parent link?
							if (octaneRequirement.Parent != null)
							{
								//See if foir a parent requirement
								if (octaneRequirement.Parent.TypeName == "requirement")
								{
									// A work item can hang under a plain requirement. That parent
									// is found in requirementMapping.
									if (this.requirementMapping.ContainsKey(octaneRequirement.Parent.Id))
									{
										int parentRequirementId = this.requirementMapping[octaneRequirement.Parent.Id];
										try
										{
											spiraClient.Requirement_Move(credentials, newProjectId, parentRequirementId, spiraRequirementId);
											spiraClient.Requirement_Indent(credentials, newProjectId, spiraRequirementId);
										}
										catch (Exception exception)
										{
											streamWriter.WriteLine(string.Format("*ERROR*: Error Importing RQ:{0} > RQ:{1} Hierarchy: {2}", parentRequirementId, spiraRequirementId, exception.Message));
										}
									}
								}
								//Now see if it's a parent work item
								else if (this.requirementWorkItemMapping.ContainsKey(octaneRequirement.Parent.Id))
								{
									// Any other parent type is looked up among work items. An
									// unmapped parent leaves the item where it is.
									int parentRequirementId = this.requirementWorkItemMapping[octaneRequirement.Parent.Id];
									try
									{
										spiraClient.Requirement_Move(credentials, newProjectId, parentRequirementId, spiraRequirementId);
										spiraClient.Requirement_Indent(credentials, newProjectId, spiraRequirementId);
									}
									catch (Exception exception)
									{
										streamWriter.WriteLine(string.Format("*ERROR*: Error Importing RQ:{0} > RQ:{1} Hierarchy: {2}", parentRequirementId, spiraRequirementId, exception.Message));
									}
								}
							}
						}
					}
				}
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("*ERROR*: Error Importing Associations: " + exception.Message);
			}
		}

		/// <summary>
		/// Iterates through each test case and creates the test steps
		/// </summary>
		private void ImportTestCases(RemoteTestCaseType[] remoteTestCaseTypes)
		{
			try
			{
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);
				EntityListResult<MicroFocus.Adm.Octane.Api.Core.Entities.Test> octaneTestCaseList = entityService.Get<MicroFocus.Adm.Octane.Api.Core.Entities.Test>(context);
				if (octaneTestCaseList != null && octaneTestCaseList.data != null)
				{
					foreach (MicroFocus.Adm.Octane.Api.Core.Entities.Test octaneTestCase in octaneTestCaseList.data)
					{
						try
						{
							string octaneTestCaseId = octaneTestCase.Id;

							//Add any required properties to the remote object
							RemoteTestCase remoteTestCase = new RemoteTestCase();
							remoteTestCase.ProjectId = this.newProjectId;
							if (String.IsNullOrEmpty(octaneTestCase.Name))
							{
								remoteTestCase.Name = "Unknown (Null)";
							}
							else
							{
								remoteTestCase.Name = octaneTestCase.Name;
							}
							// Test cases are created in this status regardless of their state in
							// Octane.
							remoteTestCase.TestCaseStatusId = 5; //Draft

							//Map the test case type
							if (octaneTestCase.SubType == MicroFocus.Adm.Octane.Api.Core.Entities.Test.SUBTYPE_MANUAL_TEST)
							{
								RemoteTestCaseType remoteTestCaseType = remoteTestCaseTypes.FirstOrDefault(t => t.Name == "Manual");
								if (remoteTestCaseType != null)
								{
									remoteTestCase.TestCaseTypeId = remoteTestCaseType.TestCaseTypeId;
								}
							}
							else if (octaneTestCase.SubType == "test_automated")
							{
								RemoteTestCaseType remoteTestCaseType = remoteTestCaseTypes.FirstOrDefault(t => t.Name == "Automated");
								if (remoteTestCaseType != null)
								{
									remoteTestCase.TestCaseTypeId = remoteTestCaseType.TestCaseTypeId;
								}
							}
							else if (octaneTestCase.SubType == "scenario_test")
							{
								// "Scenario" is not added by ImportData either. Scenario tests get
								// a type only when the template already has it.
								RemoteTestCaseType remoteTestCaseType = remoteTestCaseTypes.FirstOrDefault(t => t.Name == "Scenario");
								if (remoteTestCaseType != null)
								{
									remoteTestCase.TestCaseTypeId = remoteTestCaseType.TestCaseTypeId;
								}
							}
							else if (octaneTestCase.SubType == "gherkin_test")
							{
								RemoteTestCaseType remoteTestCaseType = remoteTestCaseTypes.FirstOrDefault(t => t.Name == "Gherkin");
								if (remoteTestCaseType != null)
								{
									remoteTestCase.TestCaseTypeId = remoteTestCaseType.TestCaseTypeId;
								}
							}

							//Add to Spira
							int newTestCaseId = spiraClient.TestCase_Create(credentials, remoteTestCase).TestCaseId.Value;
							streamWriter.WriteLine("Added test case: " + octaneTestCaseId);

							//Add a mapping reference so that we can map the Octane data items to the Spira item IDs
							if (!this.testCaseMapping.ContainsKey(octaneTestCaseId))
							{
								// Steps, comments and attachments are handled only after the
								// mapping exists. A failure in those steps does not remove the
								// test case from testCaseMapping.
								this.testCaseMapping.Add(octaneTestCaseId, newTestCaseId);
							}

							//Deal with any test steps in the source manual test cases
							this.ProcessTestCaseSteps(octaneTestCase, newTestCaseId);

							//Now we need to import any comments / attachments that are attached to this item
							ProcessOctaneItemComments(octaneTestCase, Utils.ArtifactType.TestCase, newTestCaseId);
							ProcessOctaneItemAttachments(octaneTestCase, Utils.ArtifactType.TestCase, newTestCaseId);
						}
						catch (Exception exception)
						{
							//Ignore any exceptions
							streamWriter.WriteLine("Ignoring Octane test: " + octaneTestCase.Id + " due to error: " + exception.Message);
						}
					}
				}
			}
			//Log exceptions
			catch (System.Exception exception)
			{
				streamWriter.WriteLine("Error: Unable to import Octane test cases - " + exception.Message + " " + exception.InnerException + " " + exception.StackTrace);
			}
		}

		/// <summary>
		/// Handles the attachments of an Octane artifact (attachments are not currently imported)
		/// </summary>
		/// <param name="octaneEntity">The Octane entity that owns the attachments</param>
		/// <param name="artifactType">Which Spira artifact type to associate the attachments</param>
		/// <param name="artifactId">Which Spira artifact id to associate the attachments</param>
		private void ProcessOctaneItemAttachments(BaseEntity octaneEntity, Utils.ArtifactType artifactType, int artifactId)
		{
		}

		/// <summary>
		/// Handles the comments of an Octane artifact (comments are not currently imported)
		/// </summary>
		/// <param name="octaneEntity">The Octane entity that owns the comments</param>
		/// <param name="artifactType">Which Spira artifact type to associate the comments</param>
		/// <param name="artifactId">Which Spira artifact id to associate the comments</param>
		private void ProcessOctaneItemComments(BaseEntity octaneEntity, Utils.ArtifactType artifactType, int artifactId)
		{
		}

		/// <summary>
		/// Gets the target test steps from the target source test case and then
		/// adds them to the destination test case in Spira
		/// </summary>
		/// <param name="octaneTest">The Octane source test case</param>
		/// <param name="spiraTestCaseId">The Spira destination test case ID</param>
		private void ProcessTestCaseSteps(MicroFocus.Adm.Octane.Api.Core.Entities.Test octaneTest, int spiraTestCaseId)
		{
			try
			{
				//Create the context object with the project and shared space ID
				WorkspaceContext context = new WorkspaceContext(octaneSharedSpaceId, octaneWorkspaceId);

				//See if there is a manual test script associated with this test
				TestScript script = this.nonGenericsEntityService.GetTestScript(context, octaneTest.Id);
				// With no script or an empty one, no steps are added, but the log line below is
				// still written.
				if (script != null && !string.IsNullOrEmpty(script.Script))
				{
					// Every line of the script becomes one step, including blank lines. A script
					// without newlines gives a single step.
					string[] components = script.Script.Split('\n');
					int pos = 1;
					foreach (string description in components)
					{
						RemoteTestStep remoteTestStep = new RemoteTestStep();
						remoteTestStep.ProjectId = newProjectId;
						remoteTestStep.Description = description;
						// Octane scripts carry no separate expected result, so every step gets the
						// same fixed text.
						remoteTestStep.ExpectedResult = "It Works";
						// Positions are 1-based in script order. For example, three lines become
						// steps 1, 2 and 3.
						remoteTestStep.Position = pos++;
						int? newStepId = spiraClient.TestCase_AddStep(credentials, remoteTestStep, spiraTestCaseId).TestStepId;
					}
				}
				streamWriter.WriteLine("Added test steps to test case: TC" + spiraTestCaseId.ToString());
			}
			//Log exceptions
			catch (Exception exception)
			{
				// A failure partway through keeps the steps already added. The remaining lines are
				// dropped and the test case itself stays imported.
				streamWriter.WriteLine("Unable to import Octane test case steps for test case item " + octaneTest.Id + " due to error: " + exception.Message);
			}
		}
	}
}
