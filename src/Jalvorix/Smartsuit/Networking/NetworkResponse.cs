/*
 * Contracts for suit network requests: IRequest is the public view of state and retries, and
 * ISuitRequest adds validation, processing and the bytes to send.
 */
using Jalvorix.Smartsuit.Commands;
using System;
using System.Net;
using UnityEngine;


namespace Jalvorix.Smartsuit.Networking {
    public interface IRequest {
        float DeltaTime { get; }
        byte GetCommand();
        string GetIp();
        bool CanTryAgain();
        bool Succeeded();
        bool Failed();
        ISmartsuit Actor();
    }
    /// <summary>
    /// Internal to the networking code. Validate checks an incoming packet against its sender, and
    /// then ProcessSuccess or ProcessFail completes the request.
    /// </summary>
    internal interface ISuitRequest : IRequest {
        bool ExpectsResponse { get; }
        bool Validate(byte[] data, IPEndPoint point);
        void ProcessSuccess(byte[] data, DateTime time);
        void ProcessFail();
        void Try();
        bool InProcess();
        byte[] GetBytesToSend();
    }
}
