using UnityEngine;

/// <summary>
/// Base of everything in a run that can be hurt: Initialize runs once at Start and UpdateState
/// every frame. A subclass that declares its own Start or Update replaces these, as FFF and
/// PlayerCtrl do, and then gets no Initialize or UpdateState from here.
/// </summary>
public class Avatar : MonoBehaviour
{
	protected virtual void Start()
	{
		Initialize();
	}

	protected virtual void Update()
	{
		UpdateState();
	}

	/// <summary>
	/// One-time setup, called at Start.
	/// </summary>
	public virtual void Initialize()
	{
	}

	/// <summary>
	/// Per-frame behaviour, called from Update.
	/// </summary>
	public virtual void UpdateState()
	{
	}

	/// <summary>
	/// Called when something hits this avatar; each kind decides what a hit does.
	/// </summary>
	public virtual void Hurt()
	{
	}

	/// <summary>
	/// Removes the avatar from play; subclasses hide, pool or destroy the object.
	/// </summary>
	public virtual void DestoryObj()
	{
	}
}
