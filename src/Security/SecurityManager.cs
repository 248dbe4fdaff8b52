using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using System.Threading;

namespace RaldaNo.Security
{
    public class SecurityManager
    {
        private static readonly Dictionary<Int64, SecurityManager> m_InstanceList = new Dictionary<Int64, SecurityManager>();
        private string m_User;
        private string m_UserPermissions;

        #region Singleton

        /// <summary>
        ///     Retrieve the single instance of the security manager
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Naming", "CA1720:Identifiers should not contain type names", Justification = "There is no reasonable alternative to calling it Int64, and the current pattern accomodates future changes")]
        public static SecurityManager GetInstance()
        {
            return GetInstance(0);
        }

        /// <summary>
        ///     Retrieve the single instance of the security manager
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Naming", "CA1720:Identifiers should not contain type names", Justification = "There is no reasonable alternative to calling it Int64, and the current pattern accomodates future changes")]
        public static SecurityManager GetInstance(Int64 userId)
        {
            // The check and add run under one lock, so concurrent calls for a new userId share
            // one instance.
            lock (m_InstanceList)
            {
                if (!m_InstanceList.ContainsKey(userId))
                    m_InstanceList.Add(userId, new SecurityManager());

                return m_InstanceList[userId];
            }
        }

        #endregion

        #region Properties

        public bool AllowCreateServerUser { get; internal set; }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Initialize security for the user that sets up the principal for the application
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="userPermissions"></param>
        public void Init(string user, string password, string userPermissions)
        {
            m_User = user;
            // Null becomes empty so later ToUpper calls on the list do not throw.
            m_UserPermissions = userPermissions ?? "";

            SetUserPermissions(m_UserPermissions);
        }

        /// <summary>
        ///     Checks for the existence of the indicated permission
        /// </summary>
        /// <param name="permission"></param>
        public bool IsPermissionGranted(string permission)
        {
            // Matches only whole entries fenced by '~' on both sides, so the stored list must
            // start and end with '~'; "~A~B~" grants A and B, but a list like "A~B" would match
            // neither. Throws NullReferenceException if called before Init.
            return m_UserPermissions.ToUpper().Contains('~' + permission.ToUpper() + '~');
        }

        public void SetUserPermissions(string userPermissions)
        {
            // Empty entries are dropped, so "~A~~B~" yields roles "A" and "B"; an empty list
            // yields a principal with no roles.
            var permissions = userPermissions.ToUpper().Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries);

            // Uses m_User, so Init must set the user first; before Init this builds an identity
            // from a null name.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(m_User), permissions);
        }

        #endregion
    }
}
