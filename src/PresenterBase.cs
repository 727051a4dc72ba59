using System.Windows.Threading;

namespace TrueSuite.FPR
{
    /// <summary>
    /// Base for presenters that need to marshal work onto their view's UI thread.
    /// </summary>
    public abstract class PresenterBase
    {
        /// <summary>
        /// Null when the parameterless constructor is used; every Invoke then throws
        /// NullReferenceException.
        /// </summary>
        private IView view;

        /// <summary>
        /// Initializes a new instance of the <see cref="PresenterBase"/> class.
        /// </summary>
        protected PresenterBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PresenterBase"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        protected PresenterBase(IView view)
        {
            this.view = view;
        } 

        /// <summary>
        /// Invokes against the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        protected void Invoke(NoArgDelegate target)
        {
            // BeginInvoke queues the call and returns at once; the target runs later on the view's
            // dispatcher thread.
            view.Dispatcher.BeginInvoke(DispatcherPriority.Normal, target);
        }

        /// <summary>
        /// Invokes against the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="arg">The arg.</param>
        protected void Invoke(OneArgDelegate target, string arg)
        {
            // The argument is passed through to the delegate when it runs on the view's
            // dispatcher, not when Invoke is called.
            view.Dispatcher.BeginInvoke(DispatcherPriority.Normal, target, arg);
        }

        /// <summary>
        /// Invokes against the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="arg">The arg.</param>
        protected void Invoke(OneIntArgDelegate target, int arg)
        {
            view.Dispatcher.BeginInvoke(DispatcherPriority.Normal, target, arg);
        }
        
    }
}
