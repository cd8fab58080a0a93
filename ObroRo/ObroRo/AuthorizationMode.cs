/*
 * Names two authorization modes: ticket, and basic authentication.
 */
namespace ObroRo
{
    public enum AuthorizationMode
    {
        Ticket,
        BasicAuthentication
    }
}
