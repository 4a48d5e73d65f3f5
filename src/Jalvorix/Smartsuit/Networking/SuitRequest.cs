using System;
using System.Net;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// A command to one suit, sent by CommandSender to the suit's command port. A reply is the
    /// suit's answer when it comes from the suit's address, is long enough and carries the command
    /// in byte 2 (as CommandAck reads it); its payload is parsed into T for onResponse.
    /// </summary>
    internal abstract class SuitRequest<T> : ISuitRequest
    {
        private const int MaxTries = 3;

        protected readonly ISmartsuit actor;
        protected readonly byte cmd;
        private readonly Action<T> onResponse;
        private readonly Action onFail;
        private int tries;
        private bool succeeded, failed;
        private DateTime sent;
        private float deltaTime;

        protected SuitRequest(ISmartsuit actor, Action<T> onResponse, Action onFail, byte cmd)
        {
            this.actor = actor;
            this.onResponse = onResponse;
            this.onFail = onFail;
            this.cmd = cmd;
        }

        protected virtual int ResponseLength { get { return 4; } }
        protected abstract T Parse(byte[] data);

        public virtual bool ExpectsResponse { get { return true; } }
        public float DeltaTime { get { return deltaTime; } }
        public byte GetCommand() { return cmd; }
        public virtual string GetIp() { return actor.IpAddress(); }
        public bool CanTryAgain() { return tries < MaxTries && !succeeded && !failed; }
        public bool Succeeded() { return succeeded; }
        public bool Failed() { return failed; }
        public ISmartsuit Actor() { return actor; }
        public bool InProcess() { return tries > 0 && !succeeded && !failed; }

        public void Try()
        {
            tries++;
            sent = DateTime.UtcNow;
        }

        public virtual bool Validate(byte[] data, IPEndPoint point)
        {
            return data.Length >= ResponseLength && data[2] == cmd && point.Address.ToString() == GetIp();
        }

        public void ProcessSuccess(byte[] data, DateTime time)
        {
            succeeded = true;
            deltaTime = (float)(time - sent).TotalSeconds;
            if (ExpectsResponse && onResponse != null)
                onResponse(Parse(data));
        }

        public void ProcessFail()
        {
            failed = true;
            if (onFail != null)
                onFail();
        }

        /// <summary>The command byte repeated over the 4-byte header, as SetHeader writes it.</summary>
        public virtual byte[] GetBytesToSend()
        {
            return new byte[] { cmd, cmd, cmd, cmd };
        }

        public override string ToString()
        {
            return "ISuitRequest:" + GetType().Name + " 0x" + cmd.ToString("X2");
        }
    }
}
