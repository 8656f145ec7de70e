// Sign-in stand-in: the larger program's login and segment choice are not part of this code.
// SignIn.axd copies each query-string pair into the session (userid, LastCompany, LastFinYear,
// usersegid, userlastsegment, ExchangeSegmentID, LastSettNo, userbranchHierarchy, KeyVal, ...),
// as that login would, and then goes on to ReturnUrl when one is given.
// It has no licence, so it answers as a refused one: it never sets ExpireDate (the licence expiry).
using System.Web;
using System.Web.SessionState;

namespace SignIn
{
    public class SignInHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string returnUrl = null;
            foreach (string key in context.Request.QueryString.AllKeys)
            {
                if (key == null || key == "ExpireDate") continue;
                if (key == "ReturnUrl") returnUrl = context.Request.QueryString[key];
                else context.Session[key] = context.Request.QueryString[key];
            }
            if (returnUrl != null) { context.Response.Redirect(returnUrl); return; }
            context.Response.ContentType = "text/plain";
            foreach (string key in context.Session.Keys)
                context.Response.Write(key + "=" + context.Session[key] + "\n");
        }
    }
}
