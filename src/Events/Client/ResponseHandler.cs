using System.Collections.Generic;
using MelriLor.PCubed;

public class ResponseHandler : BaseResponseHandler 
{
    /// <summary>
    /// Initial point for routing responses. Should check the name of the root key to determine the next stop.
    /// For example a root key called 'player' should send the data to the player system.
    /// </summary>
    /// <param name="responseData">Response data.</param>
    protected override void RouteResponseData(IDictionary<string, object> responseData)
    {
        IDictionary<string,object> outResult;
        // The root key name decides where the data goes. "example" is the only key matched here.
        if(responseData.TryGetTypedValue("example", out outResult)) 
        {
        }
    }
}
