/*
 * Stand-in for the team's online API, which cannot be reached from here: a small HTTP server for
 * the routes that AzureFunctionService calls, keeping what it is sent in memory, per team. It signs
 * a team in by its access key and admin password only, with no billing (IsPayTeam is always false).
 *
 *   mono BarcodeApi.exe http://127.0.0.1:7071/ Team:AccessKey:AdminPassword [...]
 */
using BarcodeServer.Models;
using BarcodeServer.Models.Request;
using BarcodeServer.Models.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace BarcodeApi
{
    public class Program
    {
        private class Team
        {
            public TeamInfo Info;
            public Dictionary<int, BarcodeHeaderModel> Headers = new Dictionary<int, BarcodeHeaderModel>();
            public Dictionary<int, List<BarcodeItemsModel>> Items = new Dictionary<int, List<BarcodeItemsModel>>();
            public Dictionary<int, BarcodeModel> Master = new Dictionary<int, BarcodeModel>();
        }

        private readonly Dictionary<string, Team> _teams = new Dictionary<string, Team>();
        private int _lastId;

        public static void Main(string[] args)
        {
            Start(args[0], args.Skip(1));
            Console.WriteLine("Listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Serves the prefix on a background thread, for the teams given as Team:AccessKey:AdminPassword.</summary>
        public static HttpListener Start(string prefix, IEnumerable<string> teams)
        {
            Program api = new Program();
            foreach (string[] team in teams.Select(t => t.Split(':')))
            {
                api._teams[team[0]] = new Team { Info = new TeamInfo { Team = team[0], AccessKey = team[1], AdminPassword = team[2] } };
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        api.Handle(listener.GetContext());
                    }
                    catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is IOException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private void Handle(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string route = context.Request.Url.AbsolutePath;
            int status = 200;
            string reply;
            lock (_teams)
            {
                if (route == "/api/TeamAdminGetFun")
                {
                    reply = JsonConvert.SerializeObject(TeamAdmin(JsonConvert.DeserializeObject<TeamInfo>(body)));
                }
                else if (!_teams.TryGetValue(WebUtility.UrlDecode(context.Request.Headers["Team"] ?? ""), out Team team)
                    || team.Info.AccessKey != WebUtility.UrlDecode(context.Request.Headers["AccessKey"] ?? ""))
                {
                    status = 401;
                    reply = "Unknown team or access key.";
                }
                else
                {
                    object result = Route(route, team, body);
                    status = result == null ? 404 : 200;
                    reply = result == null ? "Unknown route." : JsonConvert.SerializeObject(result);
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private TeamAdminGetRes TeamAdmin(TeamInfo request)
        {
            if (request != null && request.Team != null && _teams.TryGetValue(request.Team, out Team team)
                && team.Info.AccessKey == request.AccessKey && team.Info.AdminPassword == request.AdminPassword)
            {
                return new TeamAdminGetRes { TeamInfoAdmin = team.Info, IsPayTeam = false };
            }
            return new TeamAdminGetRes { Code = "01", Message = "Unknown team, access key or admin password." };
        }

        private object Route(string route, Team team, string body)
        {
            T Body<T>() where T : class, new() => JsonConvert.DeserializeObject<T>(body) ?? new T();
            switch (route)
            {
                case "/api/BarcodeHeaderSetFun":
                    {
                        BarcodeHeaderModel header = Body<BarcodeHeaderSetReq>().BarcodeHeader;
                        if (!team.Headers.ContainsKey(header.ServerHeaderID))
                        {
                            header.ServerHeaderID = ++_lastId;
                            team.Items[header.ServerHeaderID] = new List<BarcodeItemsModel>();
                        }
                        team.Headers[header.ServerHeaderID] = header;
                        return new BarcodeHeaderSetRes { Id = header.ServerHeaderID };
                    }
                case "/api/BarcodeHeaderGetFun":
                    {
                        BarcodeHeaderGetReq request = Body<BarcodeHeaderGetReq>();
                        List<BarcodeHeaderModel> headers = team.Headers.Values
                            .Where(h => string.IsNullOrEmpty(request.DateFrom) || string.CompareOrdinal(h.HeaderDate, request.DateFrom) >= 0)
                            .Where(h => string.IsNullOrEmpty(request.DateTo) || string.CompareOrdinal(h.HeaderDate, request.DateTo) <= 0)
                            .Where(h => request.IsTeamAdmin || h.User == request.User).ToList();
                        headers.ForEach(h => h.ItemCount = team.Items[h.ServerHeaderID].Count);
                        return new BarcodeHeaderGetRes { BarcodeHeaders = headers };
                    }
                case "/api/BarcodeHeaderDelFun":
                    {
                        int id = Body<BarcodeHeaderDelReq>().BarcodeHeader?.ServerHeaderID ?? -1;
                        if (!team.Headers.Remove(id))
                        {
                            return new BarcodeHeaderDelRes { Code = "01", Message = "No header " + id + "." };
                        }
                        team.Items.Remove(id);
                        return new BarcodeHeaderDelRes();
                    }
                case "/api/BarcodeItemsSetFun":
                    {
                        BarcodeItemsSetReq request = Body<BarcodeItemsSetReq>();
                        if (!team.Items.TryGetValue(request.ServerHeaderID, out List<BarcodeItemsModel> items))
                        {
                            return new BarcodeItemsSetRes { Code = "01", Message = "No header " + request.ServerHeaderID + "." };
                        }
                        foreach (BarcodeItemsModel item in request.BarcodeItems)
                        {
                            int index = items.FindIndex(i => i.ServerLineID == item.ServerLineID);
                            item.ServerHeaderID = request.ServerHeaderID;
                            if (index < 0)
                            {
                                item.ServerLineID = ++_lastId;
                                items.Add(item);
                            }
                            else
                            {
                                items[index] = item;
                            }
                        }
                        return new BarcodeItemsSetRes { ResultCount = request.BarcodeItems.Count, BarcodeItems = request.BarcodeItems };
                    }
                case "/api/BarcodeItemsGetFun":
                    {
                        team.Items.TryGetValue(Body<BarcodeItemsGetReq>().ServerHeaderID, out List<BarcodeItemsModel> items);
                        return new BarcodeItemsGetRes { BarcodeItems = items ?? new List<BarcodeItemsModel>() };
                    }
                case "/api/BarcodeItemsDelFun":
                    {
                        BarcodeItemsDelReq request = Body<BarcodeItemsDelReq>();
                        if (team.Items.TryGetValue(request.ServerHeaderID, out List<BarcodeItemsModel> items))
                        {
                            items.RemoveAll(i => request.BarcodeItems.Any(d => d.ServerLineID == i.ServerLineID));
                        }
                        return new BarcodeItemsDelRes();
                    }
                case "/api/BarcodeMasterSetFun":
                    {
                        BarcodeMasterSetReq request = Body<BarcodeMasterSetReq>();
                        foreach (BarcodeModel barcode in request.BarcodeModelSet ?? new List<BarcodeModel>())
                        {
                            if (!team.Master.ContainsKey(barcode.ServerID))
                            {
                                barcode.ServerID = ++_lastId;
                            }
                            team.Master[barcode.ServerID] = barcode;
                        }
                        foreach (BarcodeModel barcode in request.BarcodeModelDel ?? new List<BarcodeModel>())
                        {
                            team.Master.Remove(barcode.ServerID);
                        }
                        return new BarcodeMasterSetRes { BarcodeModels = team.Master.Values.ToList() };
                    }
                case "/api/BarcodeMasterGetFun":
                    return new BarcodeMasterGetRes { BarcodeModels = team.Master.Values.ToList() };
                case "/api/BarcodeMasterDelFun":
                    foreach (BarcodeModel barcode in Body<BarcodeMasterDelReq>().BarcodeModels ?? new List<BarcodeModel>())
                    {
                        team.Master.Remove(barcode.ServerID);
                    }
                    return new BarcodeMasterDelRes();
                default:
                    return null;
            }
        }
    }
}
