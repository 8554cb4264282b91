/*
 * Validates an access token against a sequence of farms, using a multi-farm mode to decide whether
 * a farm's I/O failure is rethrown or skipped, and whether to continue after a farm returns a
 * result.
 */
using System;
using System.Collections.Generic;

using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace com.obrotro.wing.facadesupport
{
    public class MultiFarmAuthModeInvoker
    {
        private readonly MultiFarmAuthMode multiFarmAuthMode;

        public MultiFarmAuthModeInvoker(MultiFarmAuthMode multiFarmAuthMode)
        {
            if (multiFarmAuthMode == null)
            {
                throw new ArgumentException("multiFarmAuthMode cannot be null!");
            }
            this.multiFarmAuthMode = multiFarmAuthMode;
        }

        /// <summary>
        /// With ANY, farms are tried until one returns a successful validation, and failures are
        /// skipped. With ALL, failures are skipped, but the first returned result ends the loop.
        /// With any other mode, the first failure is rethrown and the first result is returned. If
        /// no farm returns a result, including when the sequence is empty, it throws
        /// SourceUnavailableException when every failure was of that type, and SourceIOException
        /// otherwise, with the first failure as the inner exception.
        /// </summary>
        public AccessTokenValidity Invoke(IEnumerable<MultiFarmDelegate> farms, AccessToken token)
        {
            SourceIOException firstSourceIOException = null;
            AccessTokenValidity accessTokenValidity = null;
            bool shallUseSourceUnavailable = true;

            foreach (MultiFarmDelegate farm in farms)
            {
                try
                {
                    accessTokenValidity = farm.Invoke(token);

                    if (shallStopProcessing(accessTokenValidity.ValidationResult.IsSuccess))
                    {
                        break;
                    }
                }
                catch (SourceIOException e)
                {
                    if (!canContinueWhenFarmIsDown())
                    {
                        throw;
                    }

                    if (firstSourceIOException == null)
                    {
                        firstSourceIOException = e;
                    }

                    if (!(e is SourceUnavailableException))
                    {
                        shallUseSourceUnavailable = false;
                    }
                }
            }

            // This stays null only when every farm threw or there were no farms. Otherwise the
            // most recent returned result is kept; e.g. under ANY with two failed validations, the
            // second one is returned.
            if (accessTokenValidity == null)
            {
                if (shallUseSourceUnavailable)
                {
                    throw new SourceUnavailableException("No farms were contactable", firstSourceIOException);
                }
                else
                {
                    throw new SourceIOException("No farms returned a valid result", firstSourceIOException);
                }
            }

            return accessTokenValidity;
        }

        private bool canContinueWhenFarmIsDown()
        {
            return multiFarmAuthMode == MultiFarmAuthMode.ANY || multiFarmAuthMode == MultiFarmAuthMode.ALL;
        }

        private bool shallStopProcessing(bool hasSuccess)
        {
            return hasSuccess || (multiFarmAuthMode != MultiFarmAuthMode.ANY);
        }
    }
}
