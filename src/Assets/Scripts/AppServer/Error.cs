// The app server's requests report the PCubed client's error codes: RequestManager, RequestStatus and their
// callers name them as plain Error, with or without a using for MelriLor.PCubed.
global using Error = MelriLor.PCubed.Error;
