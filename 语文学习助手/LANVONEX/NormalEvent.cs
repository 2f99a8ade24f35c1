/*
 * Declares a generic delegate that hands one value of type T to its handlers.
 */
namespace LANVONEX
{
    public delegate void NormalEvent<T>(T value);
}
