/*
 * Lets derived classes register cleanup actions that Dispose runs once, in registration order.
 */
namespace lorrevia.com.Bridge.Common
{
    public abstract class DisposeBase : System.IDisposable
    {
        //*** フィールド ***

        private readonly System.Collections.Generic.List<System.Action> m_Releases = new System.Collections.Generic.List<System.Action>();
        private bool m_Disposed;

        //*** メソッド ***

        protected void AddRelease(System.Action inRelease)
        {
            this.m_Releases.Add(inRelease);
        }

        public void Dispose()
        {
            if (this.m_Disposed)
            {
                return;
            }
            // Set before running releases, so repeat calls do nothing even if a release threw and
            // skipped the rest.
            this.m_Disposed = true;
            foreach (System.Action r in this.m_Releases)
            {
                r();
            }
        }
    }
}
