/*
 * Checks internet reachability asynchronously, resolving its promise to true or false.
 */
using RSG;

namespace Common.Download
{
    public interface IInternetReachabilityChecker
    {
        IPromise<bool> CheckReachability();
    }
}
