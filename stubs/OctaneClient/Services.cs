//Stand-in for the entity services of the Octane .NET REST client library (not served by any package registry):
//reads entities from the Octane REST API, one GET a call (no paging, no writes)
using System;
using System.Collections.Generic;
using MicroFocus.Adm.Octane.Api.Core.Connector;
using MicroFocus.Adm.Octane.Api.Core.Entities;
using MicroFocus.Adm.Octane.Api.Core.Services.Core;
using MicroFocus.Adm.Octane.Api.Core.Services.RequestContext;

namespace MicroFocus.Adm.Octane.Api.Core.Services
{
	/// <summary>
	/// Reads the entities of the known types
	/// </summary>
	public class EntityService
	{
		private readonly RestConnector connector;

		public EntityService(RestConnector connector)
		{
			this.connector = connector;
		}

		public EntityListResult<T> Get<T>(IRequestContext context) where T : BaseEntity
		{
			return NonGenericsEntityService.ToList<T>(connector.Get(context.GetPath() + "/" + EntityTypeRegistry.GetInstance().GetCollectionName(typeof(T))));
		}

		public T GetById<T>(IRequestContext context, string id, IList<string> fields) where T : BaseEntity
		{
			string path = context.GetPath() + "/" + EntityTypeRegistry.GetInstance().GetCollectionName(typeof(T)) + "/" + id;
			return (T)BaseEntity.Create(typeof(T), (IDictionary<string, object>)connector.Get(fields == null ? path : path + "?fields=" + string.Join(",", fields)));
		}
	}

	/// <summary>
	/// Reads entities by collection name and query, and test scripts
	/// </summary>
	public class NonGenericsEntityService
	{
		private readonly RestConnector connector;

		public NonGenericsEntityService(RestConnector connector)
		{
			this.connector = connector;
		}

		/// <summary>
		/// Gets the entities of the collection that match the Octane query, with the fields named (comma separated)
		/// </summary>
		public EntityListResult<BaseEntity> Get(IRequestContext context, string collectionName, string query, string fields)
		{
			return ToList<BaseEntity>(connector.Get(context.GetPath() + "/" + collectionName + "?query=\"" + query + "\"&fields=" + fields));
		}

		public TestScript GetTestScript(IRequestContext context, string testId)
		{
			IDictionary<string, object> json = (IDictionary<string, object>)connector.Get(context.GetPath() + "/tests/" + testId + "/script");
			return new TestScript { Script = json["script"] as string };
		}

		internal static EntityListResult<T> ToList<T>(object json) where T : BaseEntity
		{
			EntityListResult<T> result = new EntityListResult<T> { data = new List<T>() };
			foreach (IDictionary<string, object> item in (object[])((IDictionary<string, object>)json)["data"])
			{
				result.data.Add((T)BaseEntity.Create(typeof(T), item));
			}
			return result;
		}
	}
}

namespace MicroFocus.Adm.Octane.Api.Core.Services.Core
{
	/// <summary>
	/// Knows the REST collection of each entity type
	/// </summary>
	public class EntityTypeRegistry
	{
		private static readonly EntityTypeRegistry instance = new EntityTypeRegistry();

		private readonly Dictionary<Type, string> collections = new Dictionary<Type, string>
		{
			{ typeof(Workspace), "workspaces" }, { typeof(WorkspaceUser), "workspace_users" }, { typeof(Release), "releases" },
			{ typeof(Milestone), "milestones" }, { typeof(Sprint), "sprints" }, { typeof(Requirement), "requirements" },
			{ typeof(WorkItem), "work_items" }, { typeof(Task), "tasks" }, { typeof(Test), "tests" },
			{ typeof(TestSuite), "test_suites" }, { typeof(Run), "runs" }
		};

		public static EntityTypeRegistry GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// The collection name of an entity type, null for a type that has none
		/// </summary>
		public string GetCollectionName(Type entityType)
		{
			string name;
			collections.TryGetValue(entityType, out name);
			return name;
		}
	}
}

namespace MicroFocus.Adm.Octane.Api.Core.Services.RequestContext
{
	/// <summary>
	/// Where in the REST API a request goes
	/// </summary>
	public interface IRequestContext
	{
		string GetPath();
	}

	public class SharedSpaceContext : IRequestContext
	{
		private readonly string sharedSpaceId;

		public SharedSpaceContext(string sharedSpaceId)
		{
			this.sharedSpaceId = sharedSpaceId;
		}

		public virtual string GetPath()
		{
			return "/api/shared_spaces/" + sharedSpaceId;
		}
	}

	public class WorkspaceContext : SharedSpaceContext
	{
		private readonly string workspaceId;

		public WorkspaceContext(string sharedSpaceId, string workspaceId) : base(sharedSpaceId)
		{
			this.workspaceId = workspaceId;
		}

		public override string GetPath()
		{
			return base.GetPath() + "/workspaces/" + workspaceId;
		}
	}
}
