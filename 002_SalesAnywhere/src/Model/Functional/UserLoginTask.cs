/*
 * Logs a user in to a company through WS. It looks up the company's database ID, then checks trial
 * status and, where that applies, subscription expiry, and returns EXPIRED_LICENSE if the
 * subscription has lapsed. Otherwise it returns the code from WS.LoadUser. Exceptions reach the
 * caller.
 */
using System;
using System.Threading.Tasks;

namespace SalesAnywhere.Model.Functional
{
    public class UserLoginTask
    {
        public static String error = "";
        public static readonly int TRIAL_LICENSE = -2;
        public static readonly int EXPIRED_LICENSE = -3;
        public static readonly int UNKNOWN_EXCEPTION = -4;

        public async static Task<int> loginTask(string userId, string cmpName, string userPW)
        {
            int loginSuccess = UNKNOWN_EXCEPTION;
            try
            {
                String dbID = await WS.GetDBID(cmpName);

                await WS.IsTrial();
                if (!WS.trialPermission) // If not a trial customer, we check subscription is expired or not.
                {
                    Boolean expired = await WS.CheckIfExpired();
                    if (expired) return EXPIRED_LICENSE;
                }

                loginSuccess = await WS.LoadUser(dbID, cmpName, userId, userPW);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return loginSuccess;
        }
    }
}
