/*
 * Describes the logged-in user's identity and credentials, with two login kinds in LoggedType and
 * three states in UserState.
 */
using CyroTo.Models;

namespace CyroTo.Abstractions
{
    public interface ILoggedUser
    {
        LoggedType LoggedType { get; }
        long Uid { get; }
        string Account { get; }
        string UToken { get; }
        string Tel { get; }
        string Email { get; }
        string Password { get; }
    }

    public enum LoggedType
    {
        Cert,
        CloudConfiguration
    }

    public enum UserState
    {
        Logged,
        Active,
        Deactive
    }
}
