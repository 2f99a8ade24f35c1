using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace 语文学习助手.Services
{
    /// <summary>
    /// The client of the app's web server at Address (host:port).
    /// </summary>
    public class RestfulAPI
    {
        public static RestfulAPI instance = new RestfulAPI();

        static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        public string Address { get; set; } = "127.0.0.1:5080";

        /// <summary>
        /// Empty until signed in; a remembered user name is read back when the instance is made.
        /// </summary>
        public string UserName { get; private set; } = "";

        public RestfulAPI()
        {
            if (File.Exists(RememberFile))
            {
                UserName = File.ReadAllText(RememberFile).Trim();
            }
        }

        string RememberFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "语文学习助手", "login.txt");

        /// <summary>
        /// Returns null when the server accepts the user, otherwise the message to show.
        /// </summary>
        public async Task<string> Login(string user, string password, bool remember)
        {
            try
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "UserName", user ?? "" },
                    { "Password", password ?? "" }
                });
                using (var response = await client.PostAsync($"https://{Address}/login", form))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception)
            {
                return $"无法连接服务器 {Address}";
            }
            UserName = user;
            if (remember)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(RememberFile));
                File.WriteAllText(RememberFile, user);
            }
            return null;
        }

        public void Logout(bool forget)
        {
            UserName = "";
            if (forget && File.Exists(RememberFile))
            {
                File.Delete(RememberFile);
            }
        }

        /// <summary>
        /// The JSON array of books from the server, or "" when it cannot be had.
        /// </summary>
        public async Task<string> FetchBooks(string subject, string grade)
        {
            try
            {
                return await client.GetStringAsync($"https://{Address}/books?subject={HttpUtility.UrlEncode(subject)}&grade={HttpUtility.UrlEncode(grade)}");
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
