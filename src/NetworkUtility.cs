/*
 * Static network helpers for the updater. CheckConnectivity needs the OS to report a network, a
 * COM object created from a CLSID constant to report a connection, and a GET to a fixed URL to
 * answer OK. GetRemoteFileSize reads Content-Length. DownloadFile recreates the local file and
 * copies the response in 7 KB chunks. A shared cancel state of -1 is polled before each network
 * step and between chunks, and every method reports failure as false or 0 instead of throwing.
 */
using System;
using System.Net;
using System.IO;
using Microsoft.VisualBasic.Devices;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

internal sealed class NetworkUtility
{
    /// <summary>
    /// Only the value -1 is checked, meaning cancel; any other value lets work continue.
    /// </summary>
    private static int cancelState;
    public NetworkUtility()
    {

    }

    public static int GetCancelState()
    {
        return cancelState;
    }
    public static void SetCancelState(int state)
    {
        cancelState = state;
    }

    #region ############## Network Check
    public static bool CheckConnectivity()
    {
        // Stays false unless every step succeeds. A timeout, an exception or a non-OK status all
        // give false.
        bool result = false;

        try
        {
            Network myNetwork = new Network();

            if (myNetwork.IsAvailable)
            {
                var connectionProbe = (IConnectionProbe)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(LicenseDetector.csNETWORK_LIST_MANAGER_CSID)));

                if (connectionProbe.IsConnected)
                {
                    HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(LicenseDetector.LGUpdateInstallerXmlUrl);
                    myReq.Timeout = 15000; // millisec
                    myReq.Method = "GET";
                    HttpWebResponse myResp = (HttpWebResponse)myReq.GetResponse();

                    if (myResp.StatusCode == HttpStatusCode.OK)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    myResp.Close();
                }
            }
        }
        catch
        {
            // nothing
        }

        return result; 
    }
    #endregion

    #region ############## File Size Check
    public static long GetRemoteFileSize(string Url)
    {
        long length;
        HttpWebRequest req = null;
        HttpWebResponse resp = null;
        try
        {
            req = (HttpWebRequest)WebRequest.Create(Url);
            req.Timeout = 15000; // millisec
            req.Method = "GET";
            resp = (HttpWebResponse)req.GetResponse();

            // A missing Content-Length header gives null, long.Parse throws and the catch returns
            // 0. The request is aborted so the rest of the body is not read.
            length = long.Parse(resp.Headers.Get("Content-Length"));
            req.Abort();
            resp.Close();
        }
        catch
        {
            length = 0;
            if (resp != null)
            {
                req.Abort();
                resp.Close();
            }
        }
        return length;
    }

    #endregion

    #region ############# Download
    public static bool DownloadFile(String theURL, String localFileName,System.Windows.Forms.PictureBox pTransParentPictureBox,System.Windows.Forms.PictureBox pCancleWaitingPictureBox)
    {
         bool retVal = false;
        
         HttpWebResponse response = null;
        FileStream LocalFileStream = null;
        Stream responseStream = Stream.Null;

        retVal = false;
        try
        {
         var   connectionProbe = (IConnectionProbe) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(LicenseDetector.csNETWORK_LIST_MANAGER_CSID)));

            if (connectionProbe.IsConnected)
            {
                int bytesRead = 0;

                if (GetCancelState() == -1)
                {
                    return retVal;
                }

                // A size of 0 covers both an unknown size and a failed probe; either way nothing
                // is downloaded and the result is false.
                var downFileSize = GetRemoteFileSize(theURL);


                if (downFileSize > 0)
                {
                    if (File.Exists(localFileName))
                    {
                        File.SetAttributes(localFileName, System.IO.FileAttributes.Normal);
                        File.Delete(localFileName);
                    }

                    // The old file is replaced by an empty one. Because OldFileSize is 0, the
                    // range request and the seek both start at the first byte.
                    File.Create(localFileName).Close();

                    long OldFileSize = 0;

                    if (GetCancelState() == -1)
                    {
                        return retVal;
                    }

                    if (downFileSize > OldFileSize)
                    {
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(theURL);
                            request.Timeout = 15000; // millisec
                            // A read that stalls for more than 2 s throws, the catch runs and the
                            // result is false.
                            request.ReadWriteTimeout = 2000;

                        request.AddRange((int)OldFileSize);

                        response = (HttpWebResponse)request.GetResponse();
                        if (GetCancelState() == -1)
                        {                                
                            response.Close();
                            return retVal;
                        }

                        responseStream = response.GetResponseStream();

                            LocalFileStream = new FileStream(localFileName, System.IO.FileMode.Open);
                        LocalFileStream.Seek(OldFileSize, System.IO.SeekOrigin.Begin);
                        if (GetCancelState() == -1)
                        {
                            LocalFileStream.Close();
                            responseStream.Close();
                            response.Close();
                            return retVal;
                        }
                        // A read returning 0 means the stream has ended and counts as success. A
                        // cancel seen after a chunk ends the loop with a partial file and false.
                        do
                        {
                            byte[] buffer = new byte[7 * 1024];
                            bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                            if (bytesRead > 0)
                            {
                                LocalFileStream.Write(buffer, 0, bytesRead);
                                LocalFileStream.Flush();
                            }
                            else
                            {
                                LocalFileStream.Close();
                                retVal = true;
                                break;
                            }
                        }
                        while (GetCancelState() != -1);
                        LocalFileStream.Close();
                        responseStream.Close();
                        response.Close();

                    }
                    else
                    {
                        retVal = false;
                    }

                }
                else
                {
                    retVal = false;
                }

            }

        }
        catch (Exception)
        {
        }
        // Cleanup after the catch. responseStream starts as Stream.Null, so this Close always has
        // an object even when no response was read.
        if (LocalFileStream != null)
        {
            LocalFileStream.Close();
        }
        responseStream.Close();
        if (response != null)
        {
            response.Close();
        }
        return retVal;
    }
    #endregion

}
