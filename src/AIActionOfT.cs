using Microsoft.CSharp.RuntimeBinder;
using System;
using UnityEngine;
/// <summary>
/// An action that can be used and manipulated by the AI.
/// </summary>
public abstract class AIAction<T>:AIAction where T : IComparable<T>
{
	/// <summary>
	/// Asks the <see cref="AIAction"/> to perform itself with the provided parameters and the serialized Value.
	/// </summary>
	public abstract void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller, T valueToPass);

	/// <summary>
	/// The value that will be passed to the <see cref="AIAction"/> when it is performed by the AI.
	/// </summary>
	public T Value { get; set; }

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		// The AI path always performs with the stored Value, which is default(T) until SetValue
		// has been called.
		Perform(playerServiceLocator, interactionItem, caller, Value);
	}
	/// <summary>
	/// Sets the Value parameters to the dynamically typed parameter. 
	/// </summary>
	/// <param name="value"></param>
	public override void SetValue(object value)
	{
		// The cast goes through dynamic so the conversion is chosen at runtime. For example, a
		// boxed int can reach an AIAction<float>. An incompatible value throws
		// RuntimeBinderException.
		SetValue((T)(dynamic)value);
	}
	/// <summary>
	/// Sets the Value parameter to the statically typed parameter.
	/// </summary>
	/// <param name="value"></param>
	public void SetValue(T value)
	{
		Value = value;
	}
	/// <summary>
	/// Getter for the Value parameter.
	/// </summary>
	/// <returns></returns>
	public override object GetValue()
	{
		return Value;
	}
}
