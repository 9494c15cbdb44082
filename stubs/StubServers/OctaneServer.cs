//Stand-in for the Octane server: serves the entities of a JSON data file (keys: the collection names, "workspaces"
//and the one "sign_in" login) in the shapes of the Octane REST API, to the holders of its session cookie
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace StubServers
{
	/// <summary>
	/// Octane's paging parameters such as limit and offset are ignored here: each collection
	/// request returns every matching entity at once, with total_count equal to the length of data,
	/// whereas Octane returns one page at a time and counts all matches in total_count.
	/// </summary>
	public class OctaneServer
	{
		private const string SESSION_COOKIE = "LWSSO_COOKIE_KEY";
		private readonly HttpListener listener = new HttpListener();
		private readonly JavaScriptSerializer serializer = new JavaScriptSerializer();
		private readonly IDictionary<string, object> data;
		private readonly string session = Guid.NewGuid().ToString("N");

		public OctaneServer(int port, string dataFile)
		{
			this.data = (IDictionary<string, object>)serializer.DeserializeObject(File.ReadAllText(dataFile));
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = listener.GetContext();
				HttpListenerResponse response = context.Response;
				try
				{
					object answer = Answer(context.Request, response);
					byte[] body = Encoding.UTF8.GetBytes(answer == null ? "" : serializer.Serialize(answer));
					response.ContentType = "application/json";
					response.OutputStream.Write(body, 0, body.Length);
				}
				catch (FormatException)
				{
					response.StatusCode = 400;
				}
				catch (Exception exception)
				{
					Console.WriteLine("Octane stand-in error: " + exception);
					response.StatusCode = 500;
				}
				response.Close();
			}
		}

		/// <summary>
		/// Answers a request: POST /authentication/sign_in, then GET /api/shared_spaces/{s}/workspaces/{w}[/{collection}[/{id}[/script]]]
		/// </summary>
		private object Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/authentication/sign_in")
			{
				IDictionary<string, object> login = (IDictionary<string, object>)serializer.DeserializeObject(new StreamReader(request.InputStream).ReadToEnd());
				IDictionary<string, object> known = (IDictionary<string, object>)data["sign_in"];
				if (!Equals(login["user"], known["user"]) || !Equals(login["password"], known["password"]))
				{
					return Refuse(response, 401);
				}
				// The same session value is handed out on every sign-in and never expires, unlike
				// Octane sessions, which time out.
				response.AppendHeader("Set-Cookie", SESSION_COOKIE + "=" + session + "; Path=/");
				return null;
			}
			if (!(request.Headers["Cookie"] ?? "").Contains(SESSION_COOKIE + "=" + session))
			{
				return Refuse(response, 401);
			}

			string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
			// Only path[4], the workspace id, is looked up: the shared space id in path[2] is
			// never checked, so any value works here, whereas Octane rejects a shared space that
			// does not exist.
			bool inWorkspace = path.Length >= 5 && path[0] == "api" && path[1] == "shared_spaces" && path[3] == "workspaces";
			IDictionary<string, object> workspace = inWorkspace ? Find("workspaces", path[4]) : null;
			if (workspace == null || path.Length == 5)
			{
				return workspace ?? Refuse(response, 404);
			}
			if (path.Length == 6 && data.ContainsKey(path[5]))
			{
				IEnumerable<IDictionary<string, object>> entities = ((object[])data[path[5]]).Cast<IDictionary<string, object>>();
				string query = request.QueryString["query"];
				if (!string.IsNullOrEmpty(query))
				{
					entities = entities.Where(new Query(query.Trim('"'), Resolve).Parse());
				}
				string fields = request.QueryString["fields"];
				if (!string.IsNullOrEmpty(fields))
				{
					string[] names = (fields + ",id,type").Split(',');
					entities = entities.Select(e => (IDictionary<string, object>)e.Where(field => names.Contains(field.Key)).ToDictionary(field => field.Key, field => field.Value));
				}
				List<IDictionary<string, object>> list = entities.ToList();
				return new Dictionary<string, object> { { "total_count", list.Count }, { "data", list } };
			}
			IDictionary<string, object> entity = path.Length == 7 || path.Length == 8 ? Find(path[5], path[6]) : null;
			if (entity != null && path.Length == 7)
			{
				return entity;
			}
			if (entity != null && path[7] == "script")
			{
				object script;
				entity.TryGetValue("script", out script);
				return new Dictionary<string, object> { { "script", script } };
			}
			return Refuse(response, 404);
		}

		private static object Refuse(HttpListenerResponse response, int status)
		{
			response.StatusCode = status;
			return null;
		}

		/// <summary>
		/// The entity of a collection with the given id, or null
		/// </summary>
		private IDictionary<string, object> Find(string collection, string id)
		{
			object entities;
			data.TryGetValue(collection, out entities);
			return ((entities as object[]) ?? new object[0]).Cast<IDictionary<string, object>>().FirstOrDefault(e => Convert.ToString(e["id"]) == id);
		}

		/// <summary>
		/// The entity that a reference field ({"type":"test","id":"1"}) names, or null
		/// </summary>
		private IDictionary<string, object> Resolve(object reference)
		{
			IDictionary<string, object> link = reference as IDictionary<string, object>;
			return link == null ? null : Find(link["type"] + "s", Convert.ToString(link["id"]));
		}

		/// <summary>
		/// Parses an Octane query: ; and, || or, ! not, (...), field={id=N}, field={null},
		/// field={(query on the referenced entity)}, field IN 'a','b'
		/// </summary>
		private class Query
		{
			private readonly string text;
			private readonly Func<object, IDictionary<string, object>> resolve;
			private int position;

			public Query(string text, Func<object, IDictionary<string, object>> resolve)
			{
				this.text = text.Trim();
				this.resolve = resolve;
			}

			public Func<IDictionary<string, object>, bool> Parse()
			{
				Func<IDictionary<string, object>, bool> condition = Or();
				return position == text.Length ? condition : throw new FormatException("Unexpected text at " + position + " in " + text);
			}

			private Func<IDictionary<string, object>, bool> Or()
			{
				Func<IDictionary<string, object>, bool> left = And();
				while (Skip("||"))
				{
					Func<IDictionary<string, object>, bool> first = left, second = And();
					left = e => first(e) || second(e);
				}
				return left;
			}

			private Func<IDictionary<string, object>, bool> And()
			{
				Func<IDictionary<string, object>, bool> left = Not();
				while (Skip(";"))
				{
					Func<IDictionary<string, object>, bool> first = left, second = Not();
					left = e => first(e) && second(e);
				}
				return left;
			}

			private Func<IDictionary<string, object>, bool> Not()
			{
				if (Skip("!"))
				{
					Func<IDictionary<string, object>, bool> inner = Not();
					return e => !inner(e);
				}
				if (Skip("("))
				{
					Func<IDictionary<string, object>, bool> inner = Or();
					Expect(")");
					return inner;
				}
				int start = position;
				while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
				{
					position++;
				}
				string field = text.Substring(start, position - start);
				if (Skip("IN"))
				{
					List<string> values = new List<string>();
					do
					{
						values.Add(Quoted('\''));
					} while (Skip(","));
					return e => values.Contains(Value(e, field) as string);
				}
				// Only the forms listed on Query are understood; other Octane query syntax, such
				// as name EQ 'x', fails this Expect with a FormatException, which Serve answers
				// with 400.
				Expect("={");
				Func<IDictionary<string, object>, bool> test;
				if (Skip("null"))
				{
					test = e => Value(e, field) == null;
				}
				else if (Skip("id="))
				{
					int end = text.IndexOf('}', position);
					string id = text.Substring(position, end - position).Trim(' ', '\'');
					position = end;
					test = e => Value(e, field) is IDictionary<string, object> link && Convert.ToString(link["id"]) == id;
				}
				else
				{
					Expect("(");
					Func<IDictionary<string, object>, bool> inner = Or();
					Expect(")");
					test = e => resolve(Value(e, field)) is IDictionary<string, object> target && inner(target);
				}
				Expect("}");
				return test;
			}

			private static object Value(IDictionary<string, object> entity, string field)
			{
				object value;
				entity.TryGetValue(field, out value);
				return value;
			}

			/// <summary>
			/// Reads a quoted string: 'text'
			/// </summary>
			private string Quoted(char quote)
			{
				Expect(quote.ToString());
				int end = text.IndexOf(quote, position);
				string value = text.Substring(position, end - position);
				position = end + 1;
				return value;
			}

			private bool Skip(string token)
			{
				while (position < text.Length && text[position] == ' ')
				{
					position++;
				}
				if (string.CompareOrdinal(text, position, token, 0, token.Length) != 0)
				{
					return false;
				}
				position += token.Length;
				return true;
			}

			private void Expect(string token)
			{
				if (!Skip(token))
				{
					throw new FormatException("Expected '" + token + "' at " + position + " in " + text);
				}
			}
		}
	}
}
