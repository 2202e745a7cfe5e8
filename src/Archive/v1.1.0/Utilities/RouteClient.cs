/*
 * Builds a text body, posts it as JSON to one of two HTTP endpoints, and returns either the text
 * pulled from the reply or a message describing what went wrong. SaveFootpath turns a simulation
 * result into a per-agent footpath record and stores its JSON in the static _footpathJson. It then
 * sets Body to that JSON wrapped between two fixed strings, so it has to run before either fetch
 * method whenever Body was not given to a constructor. Both fetch methods check the key, the body
 * and PedChoice.a before sending, and return failures as strings rather than throwing.
 * ParseJsonBlock cuts a JSON block out of a reply and renders selected fields through
 * JsonValueReader.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;

namespace BellaNex.Archive.v1._1._0.Utilities
{
	public class RouteClient
	{
		internal enum ServiceMode
		{
			Local = 0,
			Remote = 1
		}

		/// <summary>
		/// Timeout in seconds, applied to each HttpClient that either fetch method creates.
		/// </summary>
		private int _timeoutSeconds = ConstantSource.a(87);

		private ServiceMode _mode;

		private string _accessKey;

		internal string Body;

		private static readonly string EndpointUrl;

		private static readonly string BaseUrl;

		/// <summary>
		/// Static, so every instance shares it: the last SaveFootpath call decides what
		/// FootpathPrompt contains for all of them.
		/// </summary>
		private static string _footpathJson;

		/// <summary>
		/// Built again on each read, so it always reflects the current _footpathJson.
		/// </summary>
		private static string FootpathPrompt => StringLookup.j("", 60432) + _footpathJson + StringLookup.j("", 57651);

		static RouteClient()
		{
			EndpointUrl = StringLookup.j("", 58837);
			_footpathJson = "";
			BaseUrl = StringLookup.j("", 58177);
		}

		internal RouteClient()
		{
		}

		internal RouteClient(string a, ServiceMode b)
		{
			_accessKey = a;
			_mode = b;
		}

		internal RouteClient(string a, string b, ServiceMode c)
		{
			_accessKey = a;
			Body = b;
			_mode = c;
		}

		/// <summary>
		/// The checks run in a fixed order: key, then Body, then PedChoice.a with
		/// PedChoice.Primary, whose out message is returned when it fails. Only after all three
		/// pass is a request built, with Body as its single role-content message. The key goes into
		/// a request header behind a fixed prefix.
		/// </summary>
		internal string FetchRoute()
		{
			if (string.IsNullOrEmpty(_accessKey))
			{
				return StringLookup.j("", 58149);
			}
			if (string.IsNullOrEmpty(Body))
			{
				return StringLookup.j("", 61182);
			}
			if (!PedChoice.a(PedChoice.Primary, _accessKey, out string message))
			{
				return message;
			}
			try
			{
				using (HttpClient client = new HttpClient())
				{
					client.Timeout = TimeSpan.FromSeconds(_timeoutSeconds);
					client.DefaultRequestHeaders.Add(StringLookup.j("", 58002), StringLookup.j("", 61482) + _accessKey);
					RoleContentPair<string, string>[] messages = new RoleContentPair<string, string>[1];
					messages[0] = new RoleContentPair<string, string>(StringLookup.j("", 63450), Body);
					ModelMessagePair<string, RoleContentPair<string, string>[]> request = new ModelMessagePair<string, RoleContentPair<string, string>[]>(StringLookup.j("", 62533), messages);
					string requestJson = JsonConvert.SerializeObject(request);
					StringContent content = new StringContent(requestJson, Encoding.UTF8, StringLookup.j("", 62820));
					// Result blocks the calling thread until the POST finishes or the timeout ends
					// it.
					HttpResponseMessage response = client.PostAsync(EndpointUrl, content).Result;
					if (!response.IsSuccessStatusCode)
					{
						string errorText = response.Content.ReadAsStringAsync().Result;
						// The numeric status code sits between two fixed strings, followed by the
						// raw response body. For example, status 401 adds "401" plus whatever
						// error text the server sent.
						return $"{StringLookup.j("", 62781)}{(int)response.StatusCode}{StringLookup.j("", 58277)}{errorText}";
					}
					string responseText = response.Content.ReadAsStringAsync().Result;
					JObject responseJson = JObject.Parse(responseText);
					// Each null-conditional step turns a missing key or element into null, so the
					// null check below handles it instead of an exception.
					JToken token = responseJson[StringLookup.j("", 61230)]?[0]?[StringLookup.j("", 63713)]?[StringLookup.j("", 58788)];
					if (token == null)
					{
						return StringLookup.j("", 58402);
					}
					return token.ToString();
				}
			}
			catch (HttpRequestException ex)
			{
				return StringLookup.j("", 63640) + ex.Message;
			}
			catch (JsonException ex2)
			{
				return StringLookup.j("", 57525) + ex2.Message;
			}
			catch (Exception ex3)
			{
				return StringLookup.j("", 58052) + ex3.Message;
			}
		}

		/// <summary>
		/// Follows the same steps as FetchRoute but checks PedChoice.Secondary and appends the key
		/// to BaseUrl instead of sending it as a header. Body is nested as contents, parts and text
		/// wrappers, and one catch-all handler reports every exception.
		/// </summary>
		internal string FetchRouteFromBaseUrl()
		{
			if (string.IsNullOrEmpty(_accessKey))
			{
				return StringLookup.j("", 59074);
			}
			if (string.IsNullOrEmpty(Body))
			{
				return StringLookup.j("", 63694);
			}
			if (!PedChoice.a(PedChoice.Secondary, _accessKey, out string message))
			{
				return message;
			}
			try
			{
				using (HttpClient client = new HttpClient())
				{
					client.Timeout = TimeSpan.FromSeconds(_timeoutSeconds);
					TextWrapper<string>[] texts = new TextWrapper<string>[1];
					texts[0] = new TextWrapper<string>(Body);
					PartsWrapper<TextWrapper<string>[]>[] parts = new PartsWrapper<TextWrapper<string>[]>[1];
					parts[0] = new PartsWrapper<TextWrapper<string>[]>(texts);
					ContentsWrapper<PartsWrapper<TextWrapper<string>[]>[]> request = new ContentsWrapper<PartsWrapper<TextWrapper<string>[]>[]>(parts);
					string requestJson = JsonConvert.SerializeObject(request);
					StringContent content = new StringContent(requestJson, Encoding.UTF8, StringLookup.j("", 60479));
					HttpResponseMessage response = client.PostAsync(BaseUrl + _accessKey, content).Result;
					if (!response.IsSuccessStatusCode)
					{
						string errorText = response.Content.ReadAsStringAsync().Result;
						return $"{StringLookup.j("", 58837)}{(int)response.StatusCode}{StringLookup.j("", 59089)}{errorText}";
					}
					string responseText = response.Content.ReadAsStringAsync().Result;
					JObject responseJson = JObject.Parse(responseText);
					// Reads the "text" of the first element under the "content" of the first
					// element of the top-level array.
					JToken token = responseJson[StringLookup.j("", 62285)]?[0]?["content"]?[StringLookup.j("", 63208)]?[0]?["text"];
					if (token == null)
					{
						return StringLookup.j("", 63421);
					}
					return token.ToString();
				}
			}
			catch (Exception ex)
			{
				return StringLookup.j("", 60545) + ex.Message;
			}
		}

		/// <summary>
		/// a is the simulation data and b the unit label. For an unsupported type, CollectFootpaths
		/// returns null and this method leaves Body and _footpathJson unchanged. Exceptions are
		/// swallowed, so the caller cannot tell from this call whether Body changed.
		/// </summary>
		internal void SaveFootpath<T>(T a, string b)
		{
			try
			{
				Dictionary<Tuple<int, int>, List<Point3d>> footpaths = CollectFootpaths(a, out int totalInteractions, out double averageInteractions);
				if (footpaths == null)
				{
					return;
				}
				Footpath footpath = new Footpath(footpaths)
				{
					_Units = b,
					_TotalSocialInteractions = totalInteractions,
					_AverageSocialInteractions = averageInteractions
				};
				// Writing this static field also changes FootpathPrompt for every other
				// RouteClient instance.
				_footpathJson = JsonConvert.SerializeObject(footpath, Formatting.Indented);
				Body = FootpathPrompt;
			}
			catch
			{
			}
		}

		/// <summary>
		/// The block runs from the first occurrence of one character to the last occurrence of
		/// another, and both ends are kept. If no such pair exists in that order, a fixed message
		/// is returned. Any parse error is returned as the exception message.
		/// </summary>
		internal string ParseJsonBlock(string a)
		{
			try
			{
				int start = a.IndexOf((char)ConstantSource.a(77));
				int end = a.LastIndexOf((char)ConstantSource.a(78));
				if (start < 0 || end <= start)
				{
					return StringLookup.j("", 61982);
				}
				// The length is end - start + 1 so the closing character is kept. For example,
				// start 3 and end 10 give 8 characters.
				string jsonBlock = a.Substring(start, end - start + 1);
				JObject jsonObject = JObject.Parse(jsonBlock);
				JsonValueReader reader = new JsonValueReader();
				reader.Header = JsonValueReader.ExtractText(jsonObject[StringLookup.j("", 61378)]);
				reader.Details = JsonValueReader.ExtractList(jsonObject[StringLookup.j("", 59650)]);
				reader.Notes = JsonValueReader.ExtractList(jsonObject[StringLookup.j("", 60751)]);
				reader.Tags = JsonValueReader.ExtractList(jsonObject[StringLookup.j("", 61283)]);
				// Missing lists are replaced with empty ones so Render never receives a null list.
				if (reader.Details == null)
				{
					reader.Details = new List<string>();
				}
				if (reader.Notes == null)
				{
					reader.Notes = new List<string>();
				}
				if (reader.Tags == null)
				{
					reader.Tags = new List<string>();
				}
				return reader.Render();
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Handles three simulation data types with identical logic. Each agent's ID maps to its
		/// footpath list, and the list is stored by reference rather than copied. Any other type
		/// writes a message to the Rhino command line and returns null. In that case tsi stays 0
		/// and asi keeps the ConstantSource.d(8) value.
		/// </summary>
		private Dictionary<Tuple<int, int>, List<Point3d>> CollectFootpaths<T>(T a, out int tsi, out double asi)
		{
			Dictionary<Tuple<int, int>, List<Point3d>> dictionary = new Dictionary<Tuple<int, int>, List<Point3d>>();
			object simulationData = a;
			tsi = 0;
			asi = ConstantSource.d(8);
			if (simulationData is Melvofen_Network_SimulationData networkSimulationData)
			{
				tsi = networkSimulationData._TotalSocialInteractions;
				asi = networkSimulationData._AverageSocialInteractions;
				foreach (Melvofen_Network_AgentInstance item in networkSimulationData._SimulationAgents)
				{
					Tuple<int, int> k = item._Characteristics._ID;
					List<Point3d> v = item._History._Footpath;
					// When two agents share an ID, the later agent's footpath replaces the earlier
					// one.
					if (!dictionary.ContainsKey(k))
					{
						dictionary.Add(k, v);
					}
					else
					{
						dictionary[k] = v;
					}
				}
			}
			else if (simulationData is Melvofen_CA_SimulationData caSimulationData)
			{
				tsi = caSimulationData._TotalSocialInteractions;
				asi = caSimulationData._AverageSocialInteractions;
				foreach (Melvofen_CA_AgentInstance item in caSimulationData._SimulationAgents)
				{
					Tuple<int, int> k = item._Characteristics._ID;
					List<Point3d> v = item._History._Footpath;
					if (!dictionary.ContainsKey(k))
					{
						dictionary.Add(k, v);
					}
					else
					{
						dictionary[k] = v;
					}
				}
			}
			else if (simulationData is Melvofen_Physics_SimulationData physicsSimulationData)
			{
				tsi = physicsSimulationData._TotalSocialInteractions;
				asi = physicsSimulationData._AverageSocialInteractions;
				foreach (Melvofen_Physics_AgentInstance item in physicsSimulationData._SimulationAgents)
				{
					Tuple<int, int> k = item._Characteristics._ID;
					List<Point3d> v = item._History._Footpath;
					if (!dictionary.ContainsKey(k))
					{
						dictionary.Add(k, v);
					}
					else
					{
						dictionary[k] = v;
					}
				}
			}
			else
			{
				RhinoApp.WriteLine(StringLookup.j("", 61464));
				return null;
			}
			return dictionary;
		}
	}
}
