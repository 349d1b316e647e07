namespace A
{
    internal class CloudRequest : YMN
    {
        public CloudRequest(ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
            : base(completedHandler, obj)
        {
        }

        internal class RequestBase : YMN
        {
            public RequestBase(ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
                : base(completedHandler, obj)
            {
            }

            protected bool Send(CRX request)
            {
                return true;
            }

            protected bool Receive(out CRX response)
            {
                response = null;
                return true;
            }
        }

        internal class CommandRequest : CloudRequest.RequestBase
        {
            private CRX m_request;
            private CRX m_response;

            public CommandRequest(CRX request, ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
                : base(completedHandler, obj)
            {
                m_request = request;
            }

            public CommandRequest(ERX data, ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
                : base(completedHandler, obj)
            {
                m_request = new CRX(data);
            }

            protected override bool I(object obj)
            {
                bool succeeded = Send(m_request);
                if (succeeded)
                {
                    succeeded = Receive(out m_response);
                }
                return succeeded && base.I(obj);
            }

            public override object QL
            {
                get { return m_response; }
            }

            public CRX Response
            {
                get { return m_response; }
            }
        }
    }
}
