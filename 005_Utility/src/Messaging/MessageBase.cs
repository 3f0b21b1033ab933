/*
 * Empty base type that every message sent through Messenger must derive from.
 */
namespace Utility.Messaging
{
  public class MessageBase
  {
  }
}
