/*
 * Runs an HTTP listener on a background thread for a fixed set of URL prefixes on one configured
 * port, and reports its state to the main form. StartRestAPI starts the thread, which builds the
 * prefixes, starts the listener and then hands each incoming request to processRequest until
 * killRest is set. StopRestAPI sets that flag, stops the listener to wake the blocked GetContext
 * call, waits briefly for the thread and clears both references so a later start can create new
 * ones.
 */
using PRITAVEL.Singletons;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace PRITAVEL
{
    partial class RestS
    {
        /// <summary>
        /// Must be assigned before starting, because the listener thread calls UpdateEsirApiUI on
        /// it after startup and again after the loop ends.
        /// </summary>
        public MainForm mainForm;
        private HttpListener listener = null;
        private Thread apiListenerThread = null;
        private bool killRest = false;

        public bool apiON = false;

        /// <summary>
        /// The "*" host makes each prefix match requests for any host name on the port.
        /// </summary>
        private string ip = "*";

        private RestS()
        {
        }

        /// <summary>
        /// Reports false when no listener exists; otherwise it reports the listener's own
        /// IsListening.
        /// </summary>
        public bool RestRunning { get { if (listener != null) return listener.IsListening; return false; } }
        public void StartRestAPI()
        {
            if (listener == null)
            {
                // The listener is created only inside the thread, so just after a start this check
                // is what blocks a second thread.
                if (apiListenerThread != null)
                {
                    return;
                }

                // Cleared so a thread started after an earlier stop does not leave its loop at
                // once.
                killRest = false;
                apiListenerThread = new System.Threading.Thread(restThread);
                apiListenerThread.Start();
            }
        }

        public void StopRestAPI()
        {
            if (listener == null)
            {
                return;
            }
            if (apiListenerThread == null)
            {
                return;
            }

            killRest = true;
            try
            {
                // Stopping makes the pending GetContext call throw, so the loop gets to re-check
                // killRest.
                listener.Stop();
            }
            catch (Exception)
            {
            }
            apiON = false;
            // Waits at most 1000 ms; both references are cleared even if the thread is still
            // running.
            apiListenerThread.Join(1000);
            listener = null;
            apiListenerThread = null;
        }

        private void restThread()
        {
            List<string> apiEndPoints;
            // The port is read once per start, so a changed setting applies only on the next
            // start.
            string port = SettingsS.Ins.esirAPIPort;
            apiEndPoints = new List<string>
            {
                "http://" + ip + ":" + port + "/esir/proveraRacuna/",
                "http://" + ip + ":" + port + "/esir/presekStanja/",
                "http://" + ip + ":" + port + "/esir/kasiriPresekStanja/",
                "http://" + ip + ":" + port + "/esir/artikliPresekStanja/",
                "http://" + ip + ":" + port + "/esir/pin/",
                "http://" + ip + ":" + port + "/esir/racun/",
                "http://" + ip + ":" + port + "/admin/shutdown/",
                "http://" + ip + ":" + port + "/admin/installFallbackVersion/",
                "http://" + ip + ":" + port + "/esir/attention/",
                "http://" + ip + ":" + port + "/esir/status/",
                "http://" + ip + ":" + port + "/esir/printText/",
                "http://" + ip + ":" + port + "/esir/uplata/",
                "http://" + ip + ":" + port + "/esir/isplata/",
                "http://" + ip + ":" + port + "/esir/reset/",
                "http://" + ip + ":" + port + "/esir/brisi/",
                "http://" + ip + ":" + port + "/esir/summary/",
                "http://" + ip + ":" + port + "/esir/dodajArtikl/",
                "http://" + ip + ":" + port + "/esir/uvozArtikala/",
                "http://" + ip + ":" + port + "/esir/listaArtikala/",
                "http://" + ip + ":" + port + "/esir/addCashier/",
                "http://" + ip + ":" + port + "/esir/selectCashier/",
                "http://" + ip + ":" + port + "/esir/OLDresetStanja/",
                "http://" + ip + ":" + port + "/vpfr/v1/environment-parameters/",
                "http://" + ip + ":" + port + "/vpfr/v1/status/",
                "http://" + ip + ":" + port + "/vpfr/v1/settings/",
                "http://" + ip + ":" + port + "/vpfr/v1/listpfxfiles/",
                "http://" + ip + ":" + port + "/vpfr/v1/setpfxfile/",
                "http://" + ip + ":" + port + "/esir/printImg/",
                "http://" + ip + ":" + port + "/vpfr/v1/deletepfxfile/",
                "http://" + ip + ":" + port + "/vpfr/v1/deleteallpfxfiles/",
                "http://" + ip + ":" + port + "/vpfr/v1/invoices/",
                "http://" + ip + ":" + port + "/vpfr/v1/attention/",
                "http://" + ip + ":" + port + "/esir/artiklTransakcija/"

            };

            listener = new HttpListener();
            foreach (string endPoint in apiEndPoints)
            {
                listener.Prefixes.Add(endPoint);
            }
            try
            {
                listener.Start();
                apiON = true;
                mainForm.UpdateEsirApiUI();
            }
            catch (Exception e)
            {
                // Clearing both fields lets StartRestAPI try again later.
                listener = null;
                apiListenerThread = null;
                ConsoleS.WriteLine("Rest start error: " + e.Message);
                return;
            }

            ConsoleS.WriteLine("Listening... on port: " + port);
            while (!killRest)
            {
                try
                {
                    // GetContext blocks until a request arrives, and requests are handled one at a
                    // time on this thread.
                    processRequest(listener.GetContext());
                }
                catch (Exception e)
                {
                    // A failing request is logged and the loop continues; after a stop, the
                    // exception from the stopped listener also lands here before the loop exits.
                    ConsoleS.WriteLine("rest error: " + e.Message);
                }
            }

            // Reached only once killRest is set; the UI is refreshed to show the API as off.
            apiON = false;
            mainForm.UpdateEsirApiUI();
        }
    }
}
