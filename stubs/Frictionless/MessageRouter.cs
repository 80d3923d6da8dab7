// Stand-in for Frictionless (MessageRouter): handlers registered by message type, called on raise.
using System;
using System.Collections.Generic;

namespace Frictionless
{
    public class MessageRouter
    {
        private readonly Dictionary<Type, List<Action<object>>> handlers = new Dictionary<Type, List<Action<object>>>();

        public void AddHandler<T>(Action<T> handler)
        {
            if (!handlers.TryGetValue(typeof(T), out var list))
            {
                list = new List<Action<object>>();
                handlers[typeof(T)] = list;
            }
            list.Add(message => handler((T)message));
        }

        // Calls the handlers of the message's exact type in the order added; handlers added during
        // the raise wait for the next one.
        public void RaiseMessage(object message)
        {
            if (message == null || !handlers.TryGetValue(message.GetType(), out var list))
            {
                return;
            }
            foreach (var handler in list.ToArray())
            {
                handler(message);
            }
        }
    }
}
