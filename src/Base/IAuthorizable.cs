namespace QuariBex.Base
{
    /// <summary>
    /// Represents an interface that all the cloud supporting cloud services providers could follow.
    /// IAuthorizable contains the methods through which the client logs in and out.
    /// </summary>
    public interface IAuthorizable
    {
        /// <summary>
        /// Returns true when the login succeeds.
        /// </summary>
        bool DoLogin();

        /// <summary>
        /// Returns true when the logout succeeds.
        /// </summary>
        bool DoLogout();
    }
}
