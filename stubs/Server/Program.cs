// Stand-in for the app's web server, which is not part of this project: sign-in, registration and
// the books, on loopback only. Books come from books.json, users from users.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Program
    {
        static readonly string usersFile = Path.Combine(AppContext.BaseDirectory, "users.json");
        static readonly object usersLock = new object();

        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// The server on the address given by --urls (loopback only), not yet started.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();

            app.MapPost("/login", (HttpRequest request) =>
            {
                string user = request.Form["UserName"];
                string password = request.Form["Password"];
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                    return Results.Text("用户名和密码不能为空", statusCode: 401);
                lock (usersLock)
                {
                    if (!ReadUsers().TryGetValue(user, out string kept) || kept != password)
                        return Results.Text("用户名或密码错误", statusCode: 401);
                }
                return Results.Text("登录成功");
            });

            app.MapGet("/books", (string subject, string grade) =>
            {
                var books = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "books.json"))).AsArray();
                var found = books.Where(b => (string)b["BooksType"] == subject && ((string)b["BooksName"]).StartsWith(grade ?? ""));
                return Results.Text(new JsonArray(found.Select(b => b.DeepClone()).ToArray()).ToJsonString(), "application/json; charset=utf-8");
            });

            app.MapGet("/registernow", () => Results.Content(
                "<html><body><form method=\"post\" action=\"/registernow\">" +
                "用户名 <input name=\"UserName\"/> 密码 <input name=\"Password\" type=\"password\"/> " +
                "<button type=\"submit\">注册</button></form></body></html>", "text/html; charset=utf-8"));

            app.MapPost("/registernow", (HttpRequest request) =>
            {
                string user = request.Form["UserName"];
                string password = request.Form["Password"];
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                    return Results.Text("用户名和密码不能为空", statusCode: 400);
                lock (usersLock)
                {
                    var users = ReadUsers();
                    if (users.ContainsKey(user))
                        return Results.Text("用户名已被使用", statusCode: 409);
                    users[user] = password;
                    File.WriteAllText(usersFile, JsonSerializer.Serialize(users));
                }
                return Results.Text("注册成功");
            });

            return app;
        }

        static Dictionary<string, string> ReadUsers()
        {
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(usersFile));
        }
    }
}
