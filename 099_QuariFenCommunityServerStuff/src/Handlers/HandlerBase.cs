/*
 * Implements IHttpHandler with both IsReusable and ProcessRequest throwing an Exception whenever
 * they are called.
 */
using System;
using System.Web;

namespace QuariFen.CommunityServerStuff.Handlers
{
    internal class HandlerBase : IHttpHandler
    {

        public bool IsReusable
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void ProcessRequest(HttpContext context)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
