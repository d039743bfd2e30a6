// Part of the online portal stand-in: hands out the portal's videos (the files of PortalStore.RLVFolder) over
// HTTP GET under <base address>rlv/, from the byte the Range header names when a download is resumed.
using System;
using System.IO;
using System.Net;

namespace Stubs.Portal
{
    internal static class VideoFiles
    {
        /// <summary>Answers a GET of a video; false for any other request.</summary>
        public static bool Serve(HttpListenerContext ctx, string folder)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.HttpMethod != "GET" || !path.StartsWith("/rlv/") || string.IsNullOrEmpty(folder))
                return false;
            string file = Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(path.Substring(5))));
            if (!File.Exists(file))
            {
                ctx.Response.StatusCode = 404;
                ctx.Response.Close();
                return true;
            }
            using (FileStream video = File.OpenRead(file))
            {
                string range = ctx.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    video.Position = long.Parse(range.Substring(6).Split('-')[0]);
                    ctx.Response.StatusCode = 206;
                    ctx.Response.Headers["Content-Range"] = "bytes " + video.Position + "-" + (video.Length - 1) + "/" + video.Length;
                }
                ctx.Response.ContentLength64 = video.Length - video.Position;
                video.CopyTo(ctx.Response.OutputStream);
            }
            ctx.Response.Close();
            return true;
        }
    }
}
