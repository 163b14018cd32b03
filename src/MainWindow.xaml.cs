using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace NordVPN_IP_API
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private DispatcherTimer dispatcherTimer { get; set; } = new DispatcherTimer();
        private WebClient Client { get; set; } = new WebClient();
        private NordVPNResult Result { get; set; } = new NordVPNResult("");
        private string lastIp = "";
        public MainWindow()
        {
            InitializeComponent();

            // Detect the user's public IP address to pre-fill the IP box.
            // GetLocalIPAddress() is used as a fallback when the lookup fails.
            try
            {
                // This download runs synchronously, so the window waits on it before showing.
                IPBox.Text = new WebClient().DownloadString("https://api.ipify.org/?format=text");
            }
            catch (Exception)
            {
                try
                {
                    IPBox.Text = GetLocalIPAddress();
                }
                catch (Exception)
                {
                    // No IPv4 address either: the IP box stays empty for the user to fill in.
                }
            }

            // Create a directory in which to store map plugins
            Directory.CreateDirectory("MapPlugins");

            // When a webpage is loaded, execute all plugin scripts
            Map.NavigationCompleted += Map_NavigationCompleted;

			Client.DownloadStringCompleted += Client_DownloadStringCompleted;

            // The clipboard is polled every 50 ms on the UI thread.
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(50);
            dispatcherTimer.Tick += DispatcherTimer_Tick;
            dispatcherTimer.Start();

            CloseBTN.Focus();
		}

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                string clip = Clipboard.GetText();
                if (clip == IPBox.Text)
                    return; // Already in the IP box, do nothing

                // Remembering the last picked-up value stops the clipboard from overwriting an
                // address the user edited afterwards.
                if (clip == lastIp)
                    return; // Already picked up from the clipboard

                // Only dotted four-part digits are taken; octets above 255 still match.
                if (Regex.IsMatch(clip, @"^\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
                {
                    // Valid IPv4 format detected in clipboard
                    lastIp = clip;
                    IPBox.Text = clip; // triggers IPBox_TextChanged which calls the NordVPN API
                }
            }
            catch
            {
                // Clipboard contended by another process; ignore and try again next tick
            }
        }

        private void MoveWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // Only reached when no IPv4 address exists; the constructor catches this.
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        private void IPBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IPBox.SelectAll();
        }

        private void IPBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Cancelling first keeps a stale reply from landing after a newer one. WebClient allows
            // one request at a time, so while the cancelled one winds down the new one throws here
            // and Client_DownloadStringCompleted starts it instead.
            Client.CancelAsync();

			try
			{
				Client.Encoding = Encoding.UTF8;
				// Each keystroke starts a new lookup, so partial addresses are sent as typed.
				Client.DownloadStringAsync(new Uri($@"https://nordvpn.com/wp-admin/admin-ajax.php?action=get_user_info_data&ip={IPBox.Text}"));
			}
			catch {}
		}

        private void Map_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
			// Read the map plugin scripts
			var PluginFiles = Directory.GetFiles("MapPlugins", "*.js");
			foreach (var path in PluginFiles)
			{
				// Scripts run in file-system order and are not awaited, so their completion order
				// is not fixed.
				Map.ExecuteScriptAsync(File.ReadAllText(path, Encoding.UTF8));
			}
		}

        private void Client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
			// The client is free again: look up the address that replaced the cancelled one
			if (e.Cancelled)
			{
				IPBox_TextChanged(IPBox, null);
				return;
			}

			try
			{
				Result = new NordVPNResult(Regex.Unescape(e.Result));

				Latitude.Content = Result.Latitude;
				Longitude.Content = Result.Longitude;
				Country.Content = Result.Country;
				Region.Content = Result.Region;
				City.Content = Result.City;
				AreaCode.Content = Result.AreaCode;
				IP.Content = Result.IP;
				ISP.Content = Result.ISP;
				IPAddr.Content = Result.IPAddr;
				Domain.Content = Result.Domain;
				Status.Content = Result.Status;
				CountryCode.Content = Result.CountryCode;

				var layer = "mapnik";

				// Both bounding-box corners are the same point, so the embed centres on the
				// marker. The bbox order is longitude then latitude, while the marker is latitude
				// then longitude.
				var UL = $"{Result.Longitude},{Result.Latitude}";
				var LR = $"{Result.Longitude},{Result.Latitude}";
				var marker = $"{Result.Latitude},{Result.Longitude}";

				Map.Source = new Uri($"https://www.openstreetmap.org/export/embed.html?bbox={UL},{LR}&layer={layer}&marker={marker}");
			}
			catch { }
		}
    }
}
