//Stand-in for the entities of the Octane .NET REST client library (not served by any package registry):
//only the members the importer reads, filled from the JSON that the Octane REST API returns
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MicroFocus.Adm.Octane.Api.Core.Entities
{
	/// <summary>
	/// An Octane entity: its fields by name, as the server returned them
	/// </summary>
	public class BaseEntity
	{
		public const string ID_FIELD = "id";

		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public string Id { get { return Convert.ToString(GetValue(ID_FIELD), CultureInfo.InvariantCulture); } }
		public string Name { get { return GetValue("name") as string; } }
		public string TypeName { get { return GetValue("type") as string; } }

		/// <summary>
		/// Reads a field by name: null when absent, a BaseEntity for a reference to another entity
		/// </summary>
		public object GetValue(string fieldName)
		{
			object value;
			fields.TryGetValue(fieldName, out value);
			return value;
		}

		protected BaseEntity GetEntity(string fieldName) { return GetValue(fieldName) as BaseEntity; }

		protected string GetString(string fieldName) { return GetValue(fieldName) as string; }

		protected long? GetLong(string fieldName)
		{
			object value = GetValue(fieldName);
			return value == null ? (long?)null : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		protected DateTime? GetDate(string fieldName)
		{
			string value = GetString(fieldName);
			return value == null ? (DateTime?)null : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		/// <summary>
		/// Makes the entity of the given type from its JSON object (a work item of subtype defect is a Defect)
		/// </summary>
		internal static BaseEntity Create(Type type, IDictionary<string, object> json)
		{
			object subtype;
			json.TryGetValue("subtype", out subtype);
			BaseEntity entity = (BaseEntity)Activator.CreateInstance(type == typeof(WorkItem) && "defect".Equals(subtype) ? typeof(Defect) : type);
			foreach (KeyValuePair<string, object> field in json)
			{
				IDictionary<string, object> reference = field.Value as IDictionary<string, object>;
				entity.fields[field.Key] = (reference != null && reference.ContainsKey("type")) ? Create(typeof(BaseEntity), reference) : field.Value;
			}
			return entity;
		}
	}

	public class EntityListResult<T> where T : BaseEntity
	{
		public List<T> data { get; set; }
	}

	public class Workspace : BaseEntity { }

	public class WorkspaceUser : BaseEntity
	{
		public string FirstName { get { return GetString("first_name"); } }
		public string LastName { get { return GetString("last_name"); } }
		public string Email { get { return GetString("email"); } }
	}

	public class Release : BaseEntity
	{
		public DateTime StartDate { get { return GetDate("start_date").GetValueOrDefault(); } }
		public DateTime EndDate { get { return GetDate("end_date").GetValueOrDefault(); } }
	}

	public class Milestone : BaseEntity
	{
		public string Description { get { return GetString("description"); } }
		public DateTime Date { get { return GetDate("date").GetValueOrDefault(); } }
		public BaseEntity Release { get { return GetEntity("release"); } }
	}

	public class Sprint : BaseEntity
	{
		public DateTime StartDate { get { return GetDate("start_date").GetValueOrDefault(); } }
		public DateTime EndDate { get { return GetDate("end_date").GetValueOrDefault(); } }
		public BaseEntity Release { get { return GetEntity("release"); } }
	}

	public class Requirement : BaseEntity
	{
		public const string SUBTYPE_FOLDER = "requirement_folder";
		public const string SUBTYPE_DOCUMENT = "requirement_document";

		public string SubType { get { return GetString("subtype"); } }
		public BaseEntity Author { get { return GetEntity("author"); } }
		public BaseEntity Release { get { return GetEntity("release"); } }
		public BaseEntity Parent { get { return GetEntity("parent"); } }
	}

	public class WorkItem : BaseEntity
	{
		public string SubType { get { return GetString("subtype"); } }
		public string Description { get { return GetString("description"); } }
		public BaseEntity Author { get { return GetEntity("author"); } }
		public BaseEntity Release { get { return GetEntity("release"); } }
		public BaseEntity Parent { get { return GetEntity("parent"); } }
	}

	public class Defect : WorkItem
	{
		public BaseEntity DetectedBy { get { return GetEntity("detected_by"); } }
	}

	public class Task : BaseEntity
	{
		public BaseEntity Story { get { return GetEntity("story"); } }
		public int? EstimatedHours { get { return (int?)GetLong("estimated_hours"); } }
		public int? InvestedHours { get { return (int?)GetLong("invested_hours"); } }
		public int? RemainingHours { get { return (int?)GetLong("remaining_hours"); } }
	}

	public class Test : BaseEntity
	{
		public const string SUBTYPE_MANUAL_TEST = "test_manual";

		public string SubType { get { return GetString("subtype"); } }
	}

	public class TestSuite : BaseEntity { }

	public class Run : BaseEntity
	{
		/// <summary>
		/// The name of the run's status list node (e.g. Passed)
		/// </summary>
		public string Status { get { return GetEntity("status")?.Name; } }
		public DateTime? Started { get { return GetDate("started"); } }
		public long? Duration { get { return GetLong("duration"); } }
	}

	public class TestScript
	{
		public string Script { get; set; }
	}
}
