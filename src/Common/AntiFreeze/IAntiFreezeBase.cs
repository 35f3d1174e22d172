/*
 * Receives work begin, end and progress calls for a CloudBase component, with a DoEvents hook and
 * a ShowWaitingPanel switch.
 */
using QuariBex.Base;

namespace QuariBex.Common.AntiFreeze
{
    public interface IAntiFreezeBase
    {
        bool                        ShowWaitingPanel { get; set; }

        void                        DoEvents();

        void                        BeginWork(CloudBase parent);

        void                        EndWork(CloudBase parent);

        void                        WorkingProgress(HttpWorkType httpWorkType, HttpRequestContext httpRequestContext, long nWorkCount, long nContentLength);
       
    }
}
