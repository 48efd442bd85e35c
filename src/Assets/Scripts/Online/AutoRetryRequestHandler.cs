/*
 * Runs one BasicAsyncOperation as a coroutine and waits on it again after failures. After a
 * time-out it backs off for a random delay; after any other failure it shows an error popup and
 * waits for it to close. Run drives the loop and calls HandleRetryErrorDialogAndDarkenator for
 * each popup. Configure only stores the popup flag.
 */
using System.Collections;
using AppServer;
using UnityEngine;

namespace DKC.Online
{
    public class AutoRetryRequestHandler
    {
        private const float c_retryDelayBase = 2.5f;
        private const float c_retryDelayMax = 30f;
        /// <summary>
        /// Seconds of real time, counted from the start of Run, during which time-outs are retried
        /// with backoff.
        /// </summary>
        private const float c_maxRetryDuration = 10f;
        private const int c_maxRetryCount = 3;

        private bool m_showPopup;
        private bool m_retryingConnection;
        private bool m_retryingRequest;
        private int m_retryCount;
        private BasicAsyncOperation m_request;

        public AutoRetryRequestHandler(BasicAsyncOperation request)
        {
            m_request = request;
            Configure(true, true, true, false, null);
        }

        public BasicAsyncOperation Request
        {
            get
            {
                return m_request;
            }
        }

        public bool IsSuccessful
        {
            get
            {
                return m_request != null && m_request.IsSuccessful;
            }
        }

        public void Configure(bool showSpinner = true, bool blockInput = true, bool darkenate = true, bool showPopup = false, ErrorContext errorContext = null)
        {
            m_showPopup = showPopup;
        }

        public IEnumerator Run()
        {
            float retryDelay = 0f;
            // The count drops before each wait, so at most three waits happen unless m_showPopup
            // keeps the loop going.
            m_retryCount = c_maxRetryCount;
            float giveUpTime = Time.realtimeSinceStartup + c_maxRetryDuration;
            m_retryingConnection = false;
            m_retryingRequest = true;

            while (m_retryingRequest)
            {
                m_retryCount--;
                yield return m_request.Wait();

                // A failure whose Request is null falls through to the success branch and ends Run
                // without retrying.
                if (!m_request.IsSuccessful && m_request.Request != null && m_request.Status.Error == Error.TimeOut)
                {
                    // Timed out: back off and try again while there is time left.
                    if (m_retryCount > 0 && giveUpTime > Time.realtimeSinceStartup)
                    {
                        // Each delay is drawn at random with three times the previous delay as one
                        // bound, and it is capped at 30 seconds.
                        retryDelay = Mathf.Min(c_retryDelayMax, Random.Range(c_retryDelayBase, retryDelay * 3f));
                        yield return new WaitForSeconds(retryDelay);
                    }
                    else if (m_showPopup)
                    {
                        yield return HandleRetryErrorDialogAndDarkenator(null);
                    }
                }
                else if (!m_request.IsSuccessful && m_request.Request != null)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        yield return HandleRetryErrorDialogAndDarkenator(null);
                        // When offline, the loop continues only while attempts remain, whatever
                        // the time limit or popup flag.
                        m_retryingRequest = m_retryingRequest && m_retryCount > 0;
                        continue;
                    }
                    yield return HandleRetryErrorDialogAndDarkenator(null);
                }
                else
                {
                    yield break;
                }

                // With m_showPopup set, failures keep the loop running even after the attempt
                // count and time limit run out.
                m_retryingRequest = m_retryingRequest && (m_retryCount > 0 && giveUpTime > Time.realtimeSinceStartup || m_showPopup);
            }
        }

        private IEnumerator HandleRetryErrorDialogAndDarkenator(MelriLor.PCubed.UIServerRequestDarkenator darkenator)
        {
            // The flag stays true while the error popup is loading or open.
            m_retryingConnection = true;
            SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
            yield return sceneManager.LoadPopupAysnc(PopupType.ErrorMessage);
            GenericErrorPopup popup = sceneManager.GetCurrentPopup<GenericErrorPopup>();
            // If no popup can be found, the coroutine ends at once without waiting.
            if (popup != null)
            {
                popup.Populate("ERROR", m_request.Status.Description, GenericErrorPopup.Options.Continue);
                yield return popup.WaitForClose();
            }
            m_retryingConnection = false;
        }
    }
}
