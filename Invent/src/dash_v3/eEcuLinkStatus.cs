/*
 * Link states the main page shows; Loading keeps its progress panel open.
 */
namespace dash_v3
{
    public enum eEcuLinkStatus
    {
        Disconnected,
        Connecting,
        Searching,
        Loading,
        Connected
    }
}
