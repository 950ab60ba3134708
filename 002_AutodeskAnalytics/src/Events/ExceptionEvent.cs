/*
 * Turns an exception into a text Description and tracks it under the Exception action, flagged
 * fatal or not. The description holds the type, message and stack trace of the exception, followed
 * by those of each inner exception of an AggregateException, or otherwise of the single direct
 * inner exception. A line of equals signs separates the sections.
 */
using System;
namespace Autodesk.Analytics.Events
{
    public class ExceptionEvent : AnalyticsEvent
    {
        private Exception exception;

        public ExceptionEvent(Exception ex, bool isFatal = true)
        {
            exception = ex;
            // Description starts out null, and concatenating null with a string yields just the
            // string.
            Description += getDescriptionFromException(ex);

            if (ex is AggregateException && ((AggregateException)ex).InnerExceptions != null)
            {
                foreach (Exception exp in ((AggregateException)ex).InnerExceptions)
                {
                    Description += Environment.NewLine + "=============" + Environment.NewLine;
                    Description += getDescriptionFromException(exp);
                }
            }
            else
            {
                var innerException = ex.InnerException;
                if (innerException != null)
                {
                    Description += Environment.NewLine + "=============" + Environment.NewLine;
                    Description += getDescriptionFromException(innerException);
                }
            }

            IsFatal = isFatal;
        }

        private string getDescriptionFromException(Exception ex)
        {
            if (ex == null) return string.Empty;

            var description = ex.GetType().ToString() + Environment.NewLine;
            if (!string.IsNullOrEmpty(ex.Message))
                description += ex.Message + Environment.NewLine;
            if (!string.IsNullOrEmpty(ex.StackTrace))
                description += ex.StackTrace.Replace("&", "");
            return description;
        }

        public bool IsFatal { get; private set; }

        protected override Enum GetAction()
        {
            return ApplicationState.Exception;
        }

        public override string ToString()
        {
            // Uses the exception's runtime type name, e.g. "Exception:InvalidOperationException".
            return string.Format("Exception:{0}", exception.GetType().Name);
        }

    }
}
