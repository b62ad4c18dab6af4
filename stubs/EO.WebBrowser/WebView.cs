// Stand-in for EO.WebBrowser: a browser engine is a renderer and is not rebuilt. The view records
// the URL it is given and fetches it, so a run shows that the page answered.
using System;
using System.Net;

namespace EO.WebBrowser
{
    public class WebView : IDisposable
    {
        private string _url;

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                Console.WriteLine("WebView: " + value);
                try
                {
                    using (var client = new WebClient())
                    {
                        Console.WriteLine("WebView: loaded " + client.DownloadString(value).Length + " characters");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("WebView: " + ex.Message);
                }
            }
        }

        public void Create(IntPtr hwnd)
        {
        }

        public static void ShowDebugUI()
        {
        }

        public void Dispose()
        {
        }
    }
}
