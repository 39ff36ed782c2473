namespace Welvalia.Pams.License.Helpers
{
    using System.ServiceModel;

    /// <summary>
    /// A client channel handed out by <see cref="ChannelWrapFactory{TService}"/>; disposing it closes the channel,
    /// or aborts it when it is faulted or the close fails.
    /// </summary>
    public class ChannelWrap<TService> : IChannelWrap<TService>
    {
        private readonly IClientChannel channel;

        public ChannelWrap(IClientChannel channel)
        {
            this.channel = channel;
        }

        public TService Service => (TService)this.channel;

        public void Dispose()
        {
            try
            {
                if (this.channel.State == CommunicationState.Faulted)
                {
                    this.channel.Abort();
                }
                else
                {
                    this.channel.Close();
                }
            }
            catch (CommunicationException)
            {
                this.channel.Abort();
            }
            catch (System.TimeoutException)
            {
                this.channel.Abort();
            }
        }
    }
}
