/*
 * Exposes the current user and accepts newly logged-in users.
 */
using CyroTo.Models;

namespace CyroTo.Abstractions
{
    public interface IUserManager
    {
        ILoggedUser CurrentUser { get; }

        void AddLoggedUser(ILoggedUser user);
    }
}
