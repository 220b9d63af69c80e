/*
 * Shows the app's stored error log and lets the user rate the app, clear the log or email feedback
 * and log reports. On load, the page reads the log file from isolated storage, splits it into
 * records, and binds them to the list. Both the report and the feedback link go through
 * SendReport, which builds an email from the app manifest and the device ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Info;

namespace TileMaster
{
    public partial class InfoPage : PhoneApplicationPage
    {
        public InfoPage()
        {
            InitializeComponent();
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // The subject passed is empty, so the email subject ends up as just the manifest title
            // and author.
            SendReport("", "description:");
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {

                    // With no log file the list keeps whatever ItemsSource the XAML gives it.
                    if (!iso.FileExists(TileMasterPage.LogFile))
                        return;

                    using (IsolatedStorageFileStream stream = iso.OpenFile(TileMasterPage.LogFile, FileMode.Open, FileAccess.Read))
                    {
                        List<LogItem> items = new List<LogItem>();
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string content = reader.ReadToEnd();
                            // Records are separated by char 6 and fields within a record by char
                            // 5, in the order date, type, message, trace.
                            foreach (string record in content.Split(new char[] { (char)6 }))
                            {
                                // A trailing separator leaves an empty last element. For example,
                                // "r1\x06r2\x06" splits into "r1", "r2" and "", so the loop stops
                                // there. An empty record in the middle would also drop every
                                // record after it.
                                if (record == "") 
                                    break;

                                string[] splits = record.Split(new char[] { (char)5 });
                                items.Add(new LogItem()
                                {
                                    Date = splits[0],
                                    Type = splits[1],
                                    Msg = splits[2],
                                    Trace = splits[3]
                                });
                            }
                        }
                        // The list is bound only after the whole file has parsed, so any exception
                        // in the loop leaves it unbound.
                        this.LogListBox.ItemsSource = items;
                    }

                }
            }
            catch { }
        }

        private void Rate_Click(object sender, EventArgs e)
        {
            MarketplaceReviewTask review = new MarketplaceReviewTask();
            review.Show();
        }

        private void ReportLog_Click(object sender, EventArgs e)
        {
            string content = null;
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!iso.FileExists(TileMasterPage.LogFile))
                {
                    MessageBox.Show("no error to report");
                    return;
                }

                using (IsolatedStorageFileStream stream = iso.OpenFile(TileMasterPage.LogFile, FileMode.Open, FileAccess.Read))
                    using (StreamReader reader = new StreamReader(stream))
                        content = reader.ReadToEnd();
            }

            // An existing but empty log file gets the same message as a missing one.
            if (!String.IsNullOrEmpty(content)) 
            {
                SendReport("support@mail.example", content);
                return;
            }

            MessageBox.Show("no error to report");
        }


        void SendReport(String subject, String content)
        {
            String name = "";
            String email = "";
            try
            {
                // The manifest is read to take the App element's Title and Author attributes for
                // the subject line.
                XDocument doc = XDocument.Load("Properties/WMAppManifest.xml");
                if (doc != null)
                {
                    using (XmlReader xr = doc.CreateReader())
                    {
                        xr.ReadToDescendant("App");

                        // If no App element is found, the reader is not on a start element, so
                        // name and email stay empty rather than falling back.
                        if (xr.IsStartElement())
                        {
                            name = xr.GetAttribute("Title");
                            email = xr.GetAttribute("Author");
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The fallback values are used only when loading or reading the manifest throws.
                name = "TileMaster";
                email = "support@mail.example";
            }

            EmailComposeTask emailTask = new EmailComposeTask();
            emailTask.Subject = name + " " + email + " " + subject;
            emailTask.To = "support@mail.example";
            // DeviceExtendedProperties returns the device ID as a byte array, which is
            // Base64-encoded so it fits in the text body.
            emailTask.Body = content + "\n---DeviceInfo---\n" + Convert.ToBase64String((byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId"));
            emailTask.Show();
        }

        private void ClearLog_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure that you want to clear all log?", "TileMaster", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Returning early skips clearing the list, which is fine since there is nothing to
                // remove.
                if (!iso.FileExists(TileMasterPage.LogFile))
                    return;

                iso.DeleteFile(TileMasterPage.LogFile);
                this.LogListBox.ItemsSource = null;
            }
        }
      
    }
}
