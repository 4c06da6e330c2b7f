using System;

/// <summary>
/// A subscribable event without arguments (see GameEvents). Handlers added twice are called twice.
/// </summary>
public class EventInfo
{
	private Action handlers;

	public void Subscribe(Action handler)
	{
		handlers += handler;
	}

	public void Unsubscribe(Action handler)
	{
		handlers -= handler;
	}

	/// <summary>
	/// Calls the handlers subscribed at the moment of the call, so handlers may unsubscribe.
	/// </summary>
	public void Invoke()
	{
		Action h = handlers;
		if (h != null) {
			h();
		}
	}
}

/// <summary>
/// A subscribable event carrying a value. Handlers that do not take the value (as Chopper's) may
/// subscribe too; they are called on every Invoke after the ones that take it.
/// </summary>
public class EventInfo<T>
{
	private Action<T> handlers;
	private Action plainHandlers;

	public void Subscribe(Action<T> handler)
	{
		handlers += handler;
	}

	public void Unsubscribe(Action<T> handler)
	{
		handlers -= handler;
	}

	public void Subscribe(Action handler)
	{
		plainHandlers += handler;
	}

	public void Invoke(T value)
	{
		Action<T> h = handlers;
		Action p = plainHandlers;
		if (h != null) {
			h(value);
		}
		if (p != null) {
			p();
		}
	}
}
