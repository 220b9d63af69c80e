/*
 * Implements IDecoupler by passing each request to a Windows Phone platform service: launchers and
 * choosers, shell tiles, the scheduled-action service, the media library and message boxes. The
 * launcher methods build a task object, copy their arguments onto it and call Show. The two
 * chooser methods report the user's pick through a callback when the chooser's Completed event
 * fires. StartBackgroundAgent replaces any periodic task registered under one fixed name. It keeps
 * a "BackAgentMsg" flag in application settings so the disabled-agent notice appears once, and
 * again only after a later registration has succeeded.
 */
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media.Imaging;
using TilesLib;
using TilesLib.Decoupling;

namespace BackAgentDecoupling
{
    public class Decoupler : IDecoupler
    {
        /// <summary>
        /// Name under which the periodic task is looked up, removed and re-added; changing it would
        /// leave a task registered under the old name untouched.
        /// </summary>
        private string periodicTaskName = "Tile updater";

        MarketplaceDetailTask _marketPlaceDetailTask = null;

        public void StartBackgroundAgent()
        {
            // Seeds the flag so the bool cast in the disabled-agent branch always finds the key,
            // even on first run.
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("BackAgentMsg"))
            {
                IsolatedStorageSettings.ApplicationSettings.Add("BackAgentMsg", false);
            }
            
            // Null when nothing is registered under the name, and also when the action found is
            // not a PeriodicTask.
            PeriodicTask task = ScheduledActionService.Find(periodicTaskName) as PeriodicTask;

            // An existing task is removed so a fresh one can be added under the same name on every
            // start.
            if (task != null)
                ScheduledActionService.Remove(periodicTaskName);

            // Create a new task and add it
            task = new PeriodicTask(periodicTaskName);
            task.Description = "Updates Tile Master secondary tiles.";

            try
            {
                // Errors are told apart only by matching message text. The "disabled" case shows
                // the notice and sets the flag so repeat calls stay quiet. The "maximum number"
                // case does nothing. Any other InvalidOperationException is logged.
                ScheduledActionService.Add(task);
                // Success clears the flag, so if the user disables the agent later the notice is
                // shown once more.
                IsolatedStorageSettings.ApplicationSettings["BackAgentMsg"] = false;
            }
            catch (InvalidOperationException ioe)
            {
                if (ioe.Message.Contains("BNS Error: The action is disabled"))
                {
                    if (!((bool)IsolatedStorageSettings.ApplicationSettings["BackAgentMsg"]))
                    {
                        IsolatedStorageSettings.ApplicationSettings["BackAgentMsg"] = true;
                        MessageBox.Show("Background agents for this application have been disabled by the user. If you want to enable it open background tasks in your phone application settings.");
                    }
                }
                else if (ioe.Message.Contains("BNS Error: The maximum number of ScheduledActions of this type have already been added."))
                {
                }
                else
                    MainViewModel.LogError("Starting background agent", ioe);
            }
            catch (SchedulerServiceException sse)
            {
                // Scheduler failures are logged rather than rethrown, so the caller carries on
                // without a background agent.
                MainViewModel.LogError("Starting background agent", sse);
            }
        }

        public void CreateTile(Uri uri, StandardTileData std)
        {
            ShellTile.Create(uri, std);
        }

        public void OpenConnectionSettings(TilesLib.ConnectionSettingsType type)
        {
            ConnectionSettingsTask connectionSettingsTask = new ConnectionSettingsTask();
            // The cast keeps the numeric value, so it only picks the right settings page if both
            // enums use the same underlying values.
            connectionSettingsTask.ConnectionSettingsType = (Microsoft.Phone.Tasks.ConnectionSettingsType)type;
            connectionSettingsTask.Show();
        }

        public void ChooseEmail(Action<bool, string, string> callback)
        {
            EmailAddressChooserTask emailAddressChooserTask = new EmailAddressChooserTask();
            // The handler is attached before Show. The callback gets (true, name, email) on OK,
            // and (false, null, null) on any other result, such as cancel.
            emailAddressChooserTask.Completed += (object sender, EmailResult e) =>
                {
                    if (e.TaskResult == Microsoft.Phone.Tasks.TaskResult.OK)
                        callback(true, e.DisplayName, e.Email);
                    else
                        callback(false, null, null);
                };
            emailAddressChooserTask.Show();
        }

        public void SendMail(string to, string cc, string bcc, string subject, string body)
        {
            var emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = to;
            emailComposeTask.Cc = cc;
            emailComposeTask.Bcc = bcc;
            emailComposeTask.Subject = subject;
            emailComposeTask.Body = body;

            emailComposeTask.Show();
        }

        public void OpenMarketplace()
        {
            // Created on first use and reused by every later call.
            if (_marketPlaceDetailTask == null)
            {
                _marketPlaceDetailTask = new MarketplaceDetailTask();
            }
            _marketPlaceDetailTask.Show();
        }

        public void OpenMarketplaceSearch(TilesLib.MarketplaceContentType contentType, string query)
        {
            MarketplaceSearchTask marketPlaceSearchTask = new MarketplaceSearchTask();
            // Same value-preserving enum cast as for connection settings, so both enums must match
            // value for value.
            marketPlaceSearchTask.ContentType = (Microsoft.Phone.Tasks.MarketplaceContentType)contentType;
            marketPlaceSearchTask.SearchTerms = query;
            marketPlaceSearchTask.Show();
        }

        public void Dial(string displayName, string phoneNo)
        {
            PhoneCallTask phoneCallTask = new PhoneCallTask();
            phoneCallTask.DisplayName = displayName;
            phoneCallTask.PhoneNumber = phoneNo;
            phoneCallTask.Show();
        }

        public void ChoosePhoneNo(Action<bool, string, string> callback)
        {
            PhoneNumberChooserTask phoneNumberChooserTask = new PhoneNumberChooserTask();
            // Same callback contract as ChooseEmail, with the phone number in place of the email
            // address.
            phoneNumberChooserTask.Completed += (object sender, PhoneNumberResult e) =>
                {
                    if (e.TaskResult == Microsoft.Phone.Tasks.TaskResult.OK)
                        callback(true, e.DisplayName, e.PhoneNumber);
                    else
                        callback(false, null, null);
                };
            phoneNumberChooserTask.Show();
        }

        public void Search(SearchEngine engine, string query)
        {
            // Only Bing uses the built-in search task. Every other engine value opens a Google
            // results page in the browser.
            if (engine == SearchEngine.Bing)
            {
                SearchTask searchTask = new SearchTask();
                searchTask.SearchQuery = query;
                searchTask.Show();
            }
            else
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                // The query is URL-encoded, so "tile master" becomes "tile+master" in the q
                // parameter.
                webBrowserTask.Uri = new Uri("http://www.google.com/search?q=" + System.Net.HttpUtility.UrlEncode(query));
                webBrowserTask.Show();
            }
        }

        public void SendSMS(string recipient, string msg)
        {
            SmsComposeTask smsComposeTask = new SmsComposeTask();
            smsComposeTask.To = recipient;
            smsComposeTask.Body = msg;
            smsComposeTask.Show();
        }

        public void OpenWebsite(Uri uri)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = uri;
            webBrowserTask.Show();
        }

        public void SaveToMediaLibrary(BitmapImage image, string fileName)
        {
            using MediaLibrary library = new MediaLibrary();
            using (MemoryStream ms = new MemoryStream())
            {
                // The image is re-encoded as JPEG at its own pixel size, with orientation 0 and
                // quality 100.
                WriteableBitmap wB = new WriteableBitmap(image);

                wB.SaveJpeg(ms, image.PixelWidth, image.PixelHeight, 0, 100);
                // SaveJpeg leaves the stream position at the end, so it is rewound before
                // SavePicture reads it.
                ms.Seek(0, SeekOrigin.Begin);
                // The confirmation appears only when SavePicture returns a picture. The library,
                // declared with using, is disposed when the method returns.
                if (library.SavePicture(fileName, ms) != null)
                    MessageBox.Show("Picture saved!");
            }
        }

        public MessageBoxResult MessageBoxShow(string msg, string title, MessageBoxButton btns)
        {
            // Thin wrapper that returns the button the user pressed.
            return MessageBox.Show(msg, title, btns);
        }

        public MessageBoxResult MessageBoxShow(string msg)
        {
            return MessageBox.Show(msg);
        }

        public void Exit()
        {
            // SORRY BUT IF THE USER CLICKS THE SETTINGS BUTTON, THIS IS THE ONLY WAY TO EXIT THE APP
            // AT THE MOMENT
            try
            {
                // Any exception from the exit call is swallowed, so if exiting fails the app
                // simply keeps running.
                new Microsoft.Xna.Framework.Game().Exit();
            }
            catch
            {
            }
        }
    }
}
