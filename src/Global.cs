namespace ASP
{
    public class global_asax : System.Web.HttpApplication
    {
    }
}
