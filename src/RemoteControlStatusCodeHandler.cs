using Nancy;
using Nancy.ErrorHandling;
using Jalvorix.Smartsuit.Studio.API;
using System.Text;

/// <summary>
/// a class to programmatically set the response for a given status code
/// </summary>
public class RemoteControlStatusCodeHandler : IStatusCodeHandler
{
    private readonly IRootPathProvider _rootPathProvider;

    /// <summary>
    /// a constructor for retrieving some dependency
    /// </summary>
    /// <param name="rootPathProvider"></param>
    public RemoteControlStatusCodeHandler(IRootPathProvider rootPathProvider)
    {
        _rootPathProvider = rootPathProvider;
    }

    /// <summary>
    /// a method that handles the status codes and returns a boolean value
    /// </summary>
    /// <param name="statusCode"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public bool HandlesStatusCode(HttpStatusCode statusCode, NancyContext context)
    {
        // Only 404 and 500 are replaced. Other codes keep Nancy's default body.
        return statusCode == HttpStatusCode.NotFound || statusCode == HttpStatusCode.InternalServerError;
    }

    /// <summary>
    /// a method that will programmatically set response specific to the status code of the request
    /// </summary>
    /// <param name="statusCode"></param>
    /// <param name="context"></param>
    public void Handle(HttpStatusCode statusCode,NancyContext context)
    {
        switch (statusCode)
        {
            case HttpStatusCode.NotFound:
                // The body is written when the response is sent, not here. ASCII encoding turns
                // any non-ASCII character into '?'.
                context.Response.Contents = stream =>
                {
                    // A wrong or missing API key in the path also ends here, because the key is
                    // part of every route.
                    var errorResponse = Encoding.ASCII.GetBytes(
                        StudioRestAPIv1.RespondJSon(HttpStatusCode.NotFound, StudioRestAPIv1.STATUS_INVALID_REQUEST, "The requested endpoint does not exist.")
                    );
                    stream.Write(errorResponse, 0, errorResponse.Length);
                };
           
                break;

            case HttpStatusCode.InternalServerError:
                // RespondJSon puts only the status string and message in the body; its
                // HttpStatusCode argument is not written. The response therefore keeps the 500
                // status with UNEXPECTED_ERROR in the JSON.
                context.Response.Contents = stream =>
                {
                    var errorResponse = Encoding.ASCII.GetBytes(
                        StudioRestAPIv1.RespondJSon(HttpStatusCode.NotFound, StudioRestAPIv1.STATUS_UNEXPECTED ,"Internal server error.")
                    );
                    stream.Write(errorResponse, 0, errorResponse.Length);
                };
                break;
        }
    }
}
