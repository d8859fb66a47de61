/*
 * Unity component whose Awake only logs that the remote console server is disabled in this build.
 */
using System;
using System.Net.Sockets;
using UnityEngine;

using ExitGames.Client.Photon;

namespace TalraRex
{
    public class ConsoleProRemoteServer : MonoBehaviour
    {
        public bool useNATPunch = false;
        public int port = 51000;

        public void Awake()
        {
            Debug.Log("Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it");
        }
    }





}
