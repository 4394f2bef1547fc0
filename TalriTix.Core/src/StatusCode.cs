/*
 * Holds the outcome categories of a backend call, the shape of an error body that carries one
 * message, and an exception with a fixed text for empty responses.
 */
namespace TalriTix.Core
{
    public enum StatusCode
    {
        Informational,
        Successful,
        Redirection,
        ClientError,
        PassportKeyError,
        AuthorizationError,
        ServerError,
        NetworkError,
        SerializationError,
        EmptyResponseException,
        NotFound,
    }

    public class ErrorResponse
    {
        public string message { get; set; }
    }

    public class EmptyResponseException : System.Exception
    {
        public EmptyResponseException()
            : base("The response is empty.")
        { }
    }
}
