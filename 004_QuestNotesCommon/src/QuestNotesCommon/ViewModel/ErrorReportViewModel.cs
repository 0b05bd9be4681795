/*
 * Turns an exception into a bug report and uploads it. Create flattens the exception's message,
 * its stack trace and its inner-exception chains into one text, together with the last sent and
 * received messages from ReportLog. Send serializes the report and starts an upload through the
 * web client from DependencyUtility.
 */
using QuestNotesCommon.Async;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using System;

namespace QuestNotesCommon.ViewModel
{
    public class ErrorReportViewModel
    {
        /// <summary>
        /// Six placeholders: type and message, line number, stack trace, inner exceptions, and the
        /// serialized last sent and last received messages.
        /// </summary>
        private const string Format = "Error:{0}Line:{1}\nStackTrace:{2}\nInnnerException:{3}\nLastSendMessage:{4}\nLastReceiveMessage:{5}";
        /// <summary>
        /// Starts the upload and returns true at once; the upload task is never awaited, so its
        /// outcome does not change the result.
        /// </summary>
        public bool Send(Report report)
        {
            var param = SerializeUtility.Serialize<Report>(report);

            var url = "https://www.report-server.example/Api/Report.ashx";
            var client = DependencyUtility.Current.CreateWebClient();
            var ignore = client.UploadTaskAsync(url, param);
            return true;
        }

        private string GetStackTrace(Exception ex)
        {
            // For InvalidAsyncOperationException, BaseStackTrace comes first, then the
            // "(original:)" marker and the exception's own trace.
            if (ex is InvalidAsyncOperationException)
            {
                return ((InvalidAsyncOperationException)ex).BaseStackTrace + "(original:)" + ex.StackTrace;
            }
            else
            {
                return ex.StackTrace;
            }
        }

        public Report Create(Exception exception)
        {
            var innerMessage = "";
            // An AggregateException contributes every inner exception's chain, joined in order;
            // any other exception contributes its InnerException chain, or nothing when there is
            // none.
            if (exception is AggregateException)
            {
                foreach (var item in ((AggregateException)exception).InnerExceptions)
                {
                    innerMessage += GetInnerExceptionMessage(item);
                }
            }
            else
            {
                innerMessage = GetInnerExceptionMessage(exception.InnerException);
            }

            var stackTrace = this.GetStackTrace(exception);

            // No line number is extracted; -1 is always written.
            var lineNumber = -1;

            var message = string.Format(Format, exception.GetType() + ":" + exception.Message, lineNumber, stackTrace, innerMessage, SerializeUtility.Serialize(ReportLog.SendingMessage), SerializeUtility.Serialize(ReportLog.RecevedMessage));

            var report = Report.Create();
            report.ReportType = ReportType.Bug;
            report.Message = message;
            return report;
        }

        /// <summary>
        /// Walks the InnerException chain recursively and writes type:message:stack for each link,
        /// with no separator between links; null gives an empty string.
        /// </summary>
        private string GetInnerExceptionMessage(Exception exception)
        {
            if (exception == null)
            {
                return "";
            }

            var message = "" + exception.GetType() + ":" + exception.Message + ":" + GetStackTrace(exception);
            if (exception.InnerException != null)
            {
                return message + this.GetInnerExceptionMessage(exception.InnerException);
            }
            else
            {
                return message;
            }
        }
    }
}
