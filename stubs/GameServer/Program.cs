// Stand-in for the QuestNotes game server, which cannot be had here: its SignalR hub (GameHub, at "/hub"; pushes go
// to the client method "ReceiveMessage"), its HTTP endpoints and its OData feeds. The code names them at *.example
// URLs; with QUESTNOTES_SERVER set the client sends them here keeping path and query, so each is answered by its path.
// Its state is in memory: every answer comes from what the run created (GameState). It references QuestNotesCommon so
// that messages and entities are the project's own classes, read and written as the client reads and writes them.
// Run: dotnet run --project stubs/GameServer [--urls http://127.0.0.1:5080]
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;

namespace GameServer
{
    public static class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.AddSingleton<GameState>();
            builder.Services.AddSignalR().AddNewtonsoftJsonProtocol(p => p.PayloadSerializerSettings = new JsonSerializerSettings());
            var app = builder.Build();
            var state = app.Services.GetRequiredService<GameState>();
            app.MapHub<GameHub>("/hub");

            // 登録と認証: ヘッダーで受け取り、本文で答える(失敗は空)
            app.MapPost("/Api/simpleregister.ashx", (HttpRequest request) =>
            {
                var password = Guid.NewGuid().ToString("N").Remove(8);
                return Register(state, request.Headers["id"], password, null, true) ? password : "";
            });
            app.MapPost("/Api/register.ashx", (HttpRequest request) =>
            {
                return Register(state, request.Headers["id"], request.Headers["password"], request.Headers["mail"], false) ? "ok" : "";
            });
            app.MapPost("/Api/authenticate.ashx", (HttpRequest request) =>
            {
                lock (state)
                {
                    User user;
                    string id = request.Headers["id"];
                    if (id == null || !state.Users.TryGetValue(id, out user) || user.IsDeleted || user.Password != request.Headers["password"])
                    {
                        return "";
                    }
                    var key = Guid.NewGuid().ToString("N");
                    state.Tokens[key] = id;
                    return key;
                }
            });

            // 管理側: ユーザーの会員タイプを変える(ヘッダーの id と type)。それまでの種別は最高の種別に残り(User.UnbindFederation と同じ)、
            // 利用するスロットの選択はやり直しになる
            app.MapPost("/Api/Admin/ChangeUserType.ashx", (HttpRequest request) =>
            {
                lock (state)
                {
                    User user;
                    UserType type;
                    string id = request.Headers["id"];
                    if (id == null || !state.Users.TryGetValue(id, out user) || !Enum.TryParse(request.Headers["type"], out type))
                    {
                        return "";
                    }
                    user.HighestType = Math.Max(user.HighestType, user.Type);
                    user.UserType = type;
                    user.AvailableCharacterIds = null;
                    user.AvailableCharacterIdsUpdate = null;
                    return "ok";
                }
            });

            // 版: この版のクライアント部品(QuestNotesCommon)の版を、最新かつ必須の版として答える
            app.MapGet("/Api/Version.ashx", () =>
            {
                var version = typeof(User).Assembly.GetName().Version;
                return version + "-" + version;
            });
            app.MapGet("/maintenance.txt", () => "");

            // シナリオのファイル: 拠点(ClientBin/…)はURLのパスで、クエストはIDで、分けて保存したボードはIDとボードIDで
            app.MapGet("/ClientBin/{name}", (HttpRequest request) =>
            {
                lock (state)
                {
                    var data = state.ScenarioDataList.Values.FirstOrDefault(p => p.Id.StartsWith("http") && new Uri(p.Id).AbsolutePath == request.Path);
                    return data == null ? Results.NotFound() : Results.Text(SerializeUtility.Serialize(data), "application/xml");
                }
            });
            app.MapGet("/scenario/{id}/{boardId?}", (string id, string boardId) =>
            {
                lock (state)
                {
                    ScenarioData data;
                    if (!state.ScenarioDataList.TryGetValue(id, out data))
                    {
                        return Results.NotFound();
                    }
                    var board = data.BoardDataList.FirstOrDefault(p => p.Id == boardId);
                    if (boardId == null || board == null)
                    {
                        return boardId == null ? Results.Text(SerializeUtility.Serialize(data), "application/xml") : Results.NotFound();
                    }
                    return Results.Text(SerializeUtility.Serialize(board), "application/xml");
                }
            });
            app.MapGet("/Rss/history.ashx", () =>
            {
                lock (state)
                {
                    // The rss element gets no version attribute, and the channel holds only items,
                    // without the title, link and description that RSS 2.0 gives every channel.
                    var items = state.History.AsEnumerable().Reverse().Select(p => new XElement("item",
                        new XElement("title", p.Title), new XElement("description", p.Text), new XElement("pubDate", p.Date.ToUniversalTime().ToString("R"))));
                    return Results.Text(new XDocument(new XElement("rss", new XElement("channel", items))).ToString(), "application/rss+xml");
                }
            });

            // クエストのピックアップ、エラー報告、ODataのフィード
            app.MapGet("/Api/GetPickup.ashx", () =>
            {
                lock (state)
                {
                    return SerializeUtility.SerializeList(state.Scenarios.Values.Where(p => p.IsReleased && !p.Id.StartsWith("http")).OrderByDescending(p => p.PlayCount).ToList());
                }
            });
            app.MapPost("/Api/Report.ashx", async (HttpRequest request) =>
            {
                var report = await new StreamReader(request.Body).ReadToEndAsync();
                lock (state)
                {
                    state.Reports.Add(report);
                }
                return "";
            });
            app.MapGet("/odata/{entitySet}", (string entitySet, HttpRequest request) => Results.Text(ODataFeeds.Query(state, entitySet, request.Query), "application/json"));

            // ファイルのアップロード(FileServiceClient): 種類/IDのパスで保存して、そのパスで配る。シナリオはシナリオのデータにもなる
            app.MapPost("/Api/{api:regex(^(Upload|UploadResource|Rollback)\\.ashx$)}", async (string api, HttpRequest request) =>
            {
                var body = new MemoryStream();
                await request.Body.CopyToAsync(body);
                var type = api == "UploadResource.ashx" ? "resource" : request.Headers["type"].ToString().ToLower();
                var id = Uri.UnescapeDataString(request.Headers["id"].ToString());
                var path = type + "/" + Uri.EscapeDataString(id);
                lock (state)
                {
                    byte[] content;
                    if (api == "Rollback.ashx")
                    {
                        if (!state.ReplacedFiles.TryGetValue(path, out content))
                        {
                            return Results.NotFound();
                        }
                    }
                    else
                    {
                        content = body.ToArray();
                        if (state.Files.ContainsKey(path))
                        {
                            state.ReplacedFiles[path] = state.Files[path];
                        }
                    }
                    state.Files[path] = content;
                    if (type == "scenario")
                    {
                        state.ScenarioDataList[id] = SerializeUtility.Deserialize<ScenarioData>(Encoding.UTF8.GetString(content));
                    }
                    return Results.Text(FileServiceClient.StorageUrl + path);
                }
            });
            app.MapGet("/{type}/{id}", (string type, string id) =>
            {
                lock (state)
                {
                    byte[] content;
                    return state.Files.TryGetValue(type + "/" + Uri.EscapeDataString(id), out content) ? Results.Bytes(content) : Results.NotFound();
                }
            });
            app.Run();
        }

        /// <summary>
        /// a new user, unless the id is taken
        /// </summary>
        private static bool Register(GameState state, string id, string password, string mail, bool isSimple)
        {
            lock (state)
            {
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(password) || state.Users.ContainsKey(id))
                {
                    return false;
                }
                state.Users[id] = new User { Id = id, Name = id, Password = password, EmailAddress = mail, IsSimple = isSimple, UserType = UserType.Free, HighestUserType = UserType.Free };
                state.AddHistory("ユーザー登録", "新しいユーザーが登録されました。");
                return true;
            }
        }
    }
}
