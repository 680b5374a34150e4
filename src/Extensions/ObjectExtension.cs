using System;

namespace Extensions.ObjectExtensions
{
    /// <summary>
    /// Extension methods for any object.
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// Runs the action with the object when the object is a <typeparamref name="TOut"/>.
        /// </summary>
        public static void AsExt<TIn, TOut>(this TIn source, Action<TOut> action)
        {
            if (source is TOut target)
            {
                action(target);
            }
        }
    }
}
