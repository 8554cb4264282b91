/*
 * Outcome of querying one farm, built only through three factory methods since the constructor is
 * private; BestFarmCursor ranks results by these flags and adjusts IsBestResult in select mode.
 */
using System.Collections.Generic;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.simpleaggregator
{
    public class EnumerationResultEx
    {
        /// <summary>
        /// A successful result is not failed, counts as bound to the farm and starts as the best
        /// result.
        /// </summary>
        public static EnumerationResultEx CreateSuccessfulResult(List<Resource> resources, QueryStatus status)
        {
            var enumResult = new EnumerationResultEx
            {
                FarmResources = resources,
                Status = status,
                IsBoundFarm = true,
                IsBestResult = true
            };
            return enumResult;
        }

        /// <summary>
        /// Failed but still bound to the farm; IsUnavailable is set only when the error is a
        /// SourceUnavailableException. When no farm succeeded, BestFarmCursor prefers these over
        /// other failures.
        /// </summary>
        public static EnumerationResultEx CreateSourceErrorResult(SourceIOException error, QueryStatus status = QueryStatus.Error)
        {
            var enumResult = new EnumerationResultEx
            {
                Status = status,
                IsFailed = true,
                IsBoundFarm = true,
                SourceError = error,
                IsBestResult = true,
                IsUnavailable = error is SourceUnavailableException
            };

            return enumResult;
        }

        /// <summary>
        /// A fatal error counts as bound only when it is an AccessTokenException, so other fatal
        /// errors rank last in BestFarmCursor's choice.
        /// </summary>
        public static EnumerationResultEx CreateFatalErrorResult(System.Exception error, QueryStatus status = QueryStatus.Error)
        {
            var enumResult = new EnumerationResultEx
            {
                Status = status,
                IsFailed = true,
                IsBoundFarm = error is AccessTokenException,
                IsBestResult = true,
                FatalError = error
            };

            return enumResult;
        }
        
        public List<Resource>           FarmResources { get; private set; }

        public QueryStatus              Status { get; private set; }

        public SourceIOException        SourceError { get; private set; }

        public System.Exception         FatalError { get; private set; }

        public bool                     IsBoundFarm { get; private set; }

        public bool                     IsUnavailable { get; private set; }

        public bool                     IsFailed { get; private set; }

        /// <summary>
        /// The only property settable after construction; BestFarmCursor clears it on a secondary
        /// resource in select mode and sets it again before yielding that result.
        /// </summary>
        public bool                     IsBestResult { get; set; }

        public override string ToString()
        {
            string resultText;
            // Fatal errors take precedence over source errors; otherwise the resource count is
            // shown, 0 when the list is null.
            if (FatalError != null)
            {
                resultText = string.Format("Fatal: {0}", FatalError);
            }
            else if (SourceError != null)
            {
                resultText = string.Format("Source: {0}", SourceError);
            }
            else
            {
                resultText = string.Format("Resources: {0}", FarmResources != null ? FarmResources.Count : 0);
            }
            return string.Format("EnumerationResultEx(Status: {0}, {1}", Status, resultText);
        }

        private EnumerationResultEx()
        {
        }
    }
}
