/*
 * Carries translation requests through the clipboard and routes the JSON replies back to the
 * translator instance that asked. ClipboardTaskStart sets up shared static queues and a loop that
 * takes one request, writes it to the clipboard, re-subscribes to clipboard changes and waits up
 * to ClipboardTimeoutMs for a reply. Clipboard_ContentChanged accepts clipboard text that parses
 * as JSON with the expected keys, and ReceiveClipboard routes it by its ID to the instance's queue
 * in s_responseDict. ClipboardTaskStart must run before any instance is created, and
 * ClipboardTaskStop tears the shared state down.
 */
using CapCap.Contracts.Model;
using CapCap.Contracts.Services;
using CapCap.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Windows.Globalization;

namespace CapCap.Models
{
    public class TexTraClipboardTranslator : ICloudTranslator, IDisposable
    {
        public Language SourceLanguage { get; init; }

        public Language TargetLanguage { get; init; }

        /// <summary>
        /// Top-level key that holds the request parameters and, in a reply, the error, t_text and
        /// error_message fields.
        /// </summary>
        private const string ROOT = "TexTra Clipboard";
        private const string EMSG = "error_message";
        /// <summary>
        /// The loop waits 100 seconds for a reply before it moves on to the next request.
        /// </summary>
        private const int ClipboardTimeoutMs = 100000;

        private static IClipboardService s_clipboardService;
        private static bool s_isStarted;
        /// <summary>
        /// Reset to 0 on start, so with Interlocked.Increment the first instance gets ID 1.
        /// </summary>
        private static uint s_idSource;
        private static BlockingCollection<string> s_requestsToClipboard;
        private static BlockingCollection<JsonNode> s_responseFromClipboard;
        /// <summary>
        /// Reply queues keyed by each instance's ID as a decimal string, the same form that the
        /// JSON ID field carries.
        /// </summary>
        private static ConcurrentDictionary<string, BlockingCollection<JsonNode>> s_responseDict;
        private static CancellationTokenSource s_cancellationTokenSource;

        /// <summary>
        /// TexTra API usage ID
        /// </summary>
        private readonly uint _id;

        public TexTraClipboardTranslator(Language sourceLanguage, Language targetLanguage)
        {
            SourceLanguage = sourceLanguage;
            TargetLanguage = targetLanguage;
            _id = Interlocked.Increment(ref s_idSource);
            // s_responseDict stays null until ClipboardTaskStart has run, so instances can only be
            // created after it.
            s_responseDict[_id.ToString()] = new BlockingCollection<JsonNode>();
        }

        public void Dispose()
        {
            // Once the queue is removed, ReceiveClipboard no longer finds this ID and drops later
            // replies for it.
            if (s_responseDict.TryRemove(_id.ToString(), out var collection))
            {
                collection.Dispose();
            }
        }

        private static void RemoveAll<T>(BlockingCollection<T> collection)
        {
            // Takes only as many items as were counted at entry, and TryTake returns at once when
            // the queue is empty.
            for (int i = collection.Count; i > 0; --i)
            {
                collection.TryTake(out _);
            }
        }

        /// <summary>
        /// Get IETF language tags
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        private static string GetNeutralLangTag(Language language)
        {
            // Reduces a tag to its two-letter ISO code; for example, en-US gives en.
            return CultureInfo.CreateSpecificCulture(language.LanguageTag).TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Subscribe to clipboard update events
        /// </summary>
        private static void SubscribeClipboardEvent()
        {
            s_clipboardService.ContentChanged += Clipboard_ContentChanged;
        }

        /// <summary>
        /// Unsubscribe to clipboard update events
        /// </summary>
        private static void UnsubscribeClipboardEvent()
        {
            s_clipboardService.ContentChanged -= Clipboard_ContentChanged;
        }

        /// <summary>
        /// Start translations on clipboard
        /// </summary>
        public static void ClipboardTaskStart(IClipboardService clipboardService)
        {
            // Repeated starts are ignored until ClipboardTaskStop clears the flag.
            if (s_isStarted)
            {
                return;
            }
            s_isStarted = true;
            s_clipboardService = clipboardService;
            s_idSource = 0;
            s_responseDict = new ConcurrentDictionary<string, BlockingCollection<JsonNode>>();
            s_requestsToClipboard = new BlockingCollection<string>();
            s_responseFromClipboard = new BlockingCollection<JsonNode>();
            s_cancellationTokenSource = new CancellationTokenSource();
            STATask.Run(() =>
            {
                try
                {
                    // Each pass sends one request and then waits for its reply, so requests pass
                    // through the clipboard one at a time.
                    while (true)
                    {
                        SendClipboard(s_cancellationTokenSource.Token);
                        ReceiveClipboard(ClipboardTimeoutMs, s_cancellationTokenSource.Token);
                    }
                }
                // When interrupted by ClipboardTaskStop or on shutdown
                catch (ObjectDisposedException) { }
                catch (TaskCanceledException) { }
            });
        }

        /// <summary>
        /// Stop translations on clipboard
        /// </summary>
        public static void ClipboardTaskStop()
        {
            s_isStarted = false;
            // The handler is removed before s_clipboardService is cleared, because
            // UnsubscribeClipboardEvent goes through that field.
            UnsubscribeClipboardEvent();
            s_clipboardService = null;
            // Disposing every reply queue makes a later TranslateAsync hit ObjectDisposedException
            // and return an empty string.
            foreach (var collection in s_responseDict)
            {
                collection.Value.Dispose();
            }
            s_requestsToClipboard.Dispose();
            s_responseFromClipboard.Dispose();
            s_cancellationTokenSource.Cancel();
            s_cancellationTokenSource.Dispose();
        }

        private static void SendClipboard(CancellationToken cancellationToken)
        {
            // Blocks until a request is queued or the token is cancelled.
            string request = s_requestsToClipboard.Take(cancellationToken);
            RemoveAll(s_responseFromClipboard); // Remove the old content
            try
            {
                Clipboard.SetText(request); // Trigger the subscribed event
            }
            catch (COMException) // Called from somewhere other than Dispatcher
            {
            }
            UnsubscribeClipboardEvent(); // Drop the handler left by a request that got no response
            SubscribeClipboardEvent();
        }

        private static void Clipboard_ContentChanged(object sender, EventArgs e)
        {
            UnsubscribeClipboardEvent(); // Avoid concurrency issues
            // Stays empty when reading the clipboard throws, so the JSON parse fails and the
            // handler re-subscribes.
            string responseJson = string.Empty;
            try
            {
                // Confirm that the copied content is plain text.
                if (!Clipboard.ContainsText())
                {
                    SubscribeClipboardEvent();
                    return;
                }
                responseJson = Clipboard.GetText();
            }
            catch (COMException) { }
            // Confirm that it is a TexTra response
            JsonNode receivedNode;
            try
            {
                receivedNode = JsonNode.Parse(responseJson);
            }
            catch (JsonException)
            {
                SubscribeClipboardEvent();
                return;
            }
            // A reply needs error and t_text under ROOT and an ID at the top level; after a match
            // the handler stays unsubscribed until SendClipboard subscribes it again for the next
            // request.
            if (receivedNode?[ROOT]?["error"] != null && receivedNode[ROOT]?["t_text"] != null && receivedNode["ID"] != null)
            {
                s_responseFromClipboard.Add(receivedNode);
            }
            else
            {
                SubscribeClipboardEvent();
            }
        }

        private static void ReceiveClipboard(int timeoutMs, CancellationToken cancellationToken)
        {
            // On a timeout nothing is routed; a reply whose ID has no queue, such as one for a
            // disposed translator, is dropped.
            if (s_responseFromClipboard.TryTake(out JsonNode result, timeoutMs, cancellationToken) && s_responseDict.TryGetValue(result["ID"].ToString(), out var collection))
            {
                collection.Add(result);
            }
        }

        private static string ParseNode(JsonNode node)
        {
            JsonNode textraResponseNode = node[ROOT];
            var errorCode = textraResponseNode["error"]?.ToString();
            // Code 1 throws with the reply's error_message, while 0, 2 and any other code go on to
            // read t_text.
            switch (errorCode)
            {
                case "0": break;
                case "1":
                    var errorMessage = textraResponseNode[EMSG]?.ToString() ?? string.Empty;
                    throw new HttpResponseException(node.ToString(), $"Error response returned(Error code:{errorCode}).\n{errorMessage}");
                case "2": break;
            }
            // A reply without t_text also throws, and the exception carries the whole reply text.
            return textraResponseNode["t_text"]?.ToString() ?? throw new HttpResponseException(node.ToString(), $"Key[\"t_text\"] does not exist in response.");
        }

        private static void Send(string request)
        {
            s_requestsToClipboard.Add(request);
        }

        private static string Receive(uint id, int timeoutMs)
        {
            // Waits up to timeoutMs on this instance's own queue and turns a timeout into a
            // TaskCanceledException.
            if (!s_responseDict[id.ToString()].TryTake(out var response, timeoutMs))
            {
                throw new TaskCanceledException("Communication with clipboard has timed out.");
            }
            return ParseNode(response);
        }

        public async Task<string> TranslateAsync(IHttpClinetService httpClinetService, string originalText, object extraData = null)
        {
            // Null or empty text returns at once without using the clipboard.
            if (string.IsNullOrEmpty(originalText))
            {
                return string.Empty;
            }
            // The languages go as two-letter codes from GetNeutralLangTag, and time_request uses
            // local time in yy/MM/dd HH:mm:ss form.
            var parameter = new Dictionary<string, string>
            {
                { "id_app", "YOUR_TEXTRA_APP_ID" },
                { "o_lang", GetNeutralLangTag(SourceLanguage) },
                { "t_lang", GetNeutralLangTag(TargetLanguage) },
                { "o_text", originalText },
                { "return_result", "1" }, // Return the converted result.
                { "time_request", DateTime.Now.ToString("yy/MM/dd HH:mm:ss") }
            };
            // The top-level ID lets ReceiveClipboard route the reply back to this instance's
            // queue.
            var content = new Dictionary<string, object>
            {
                { ROOT, parameter },
                { "ID", _id.ToString() }
            };
            try
            {
                RemoveAll(s_responseDict[_id.ToString()]); // Remove responses left from interrupted requests
                Send(JsonSerializer.Serialize(content));
                // Receive blocks, so it runs on a pool thread with a 300-second wait, longer than
                // the loop's 100-second window for one reply.
                return await Task.Run(() => Receive(_id, 300000));
            }
            catch (ObjectDisposedException) // On closing the application
            {
                return string.Empty;
            }
        }
    }
}
