// Stand-in for the Windows transport security of WCF (net.tcp) under Mono: Mono's net.tcp
// listener keeps every session channel it accepted in a list and, when the next caller connects,
// compares that caller's address with each listed channel's connection. A channel that is closing
// at that moment has already closed its socket: the comparison throws, and the listener accepts no
// caller again. So one caller's call, closed just before the next connects, stops the service.
// A session is taken off that list when its first message arrives (after the caller identity
// inspector, on the endpoints with Windows security, has found its connection); the dispatcher
// still holds the channel and closes it as before.
using System.Collections;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace WcfWindowsSecurity
{
    internal static class AcceptedChannelList
    {
        public static void Release(object transportChannel)
        {
            var listener = FieldValue(transportChannel, "manager");
            var accepted = listener == null ? null : FieldValue(listener, "accepted_channels") as IList;
            if (accepted != null)
            {
                accepted.Remove(transportChannel);
            }
        }

        private static object FieldValue(object instance, string name)
        {
            for (var type = instance.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field.GetValue(instance);
                }
            }

            return null;
        }
    }

    public class AcceptedChannelInspector : IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            var transport = CallerAccount.FindTransportChannel(OperationContext.Current.Channel);
            if (transport != null)
            {
                AcceptedChannelList.Release(transport);
            }

            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
