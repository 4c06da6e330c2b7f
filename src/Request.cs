using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// An asynchronous request run as a coroutine: Start runs RunRequest, which sets result, and then
/// onComplete is raised. A cancelled request stops at its next step and never completes.
/// </summary>
public abstract class Request<T>
{
	public T result { get; protected set; }

	public event Action<Request<T>> onComplete = delegate {};

	private bool cancelled = false;

	protected abstract IEnumerator RunRequest();

	public void Start()
	{
		Coroutines.Run(Run());
	}

	public void Cancel()
	{
		cancelled = true;
	}

	private IEnumerator Run()
	{
		IEnumerator routine = RunRequest();
		while (!cancelled && routine.MoveNext()) {
			yield return routine.Current;
		}

		if (!cancelled) {
			onComplete(this);
		}
	}
}
