/*
 * Raises PropertyChanged for a wrapped PropertyNotifyBase by dispatching each subscriber
 * separately at Input priority, keeping the returned dispatcher operations per property name. On a
 * later change of the same property, any subscriber whose earlier operation is still pending is
 * skipped, so repeated changes don't queue more calls for it.
 */
namespace GARVATRO
{
	public class Win32PropertyNotifyBase : PELLERIX.CommonPCL.IPropertyNotifyBase
	{
		PELLERIX.CommonPCL.PropertyNotifyBase _this;
		/// <summary>
		/// Entry i of each list holds the last operation dispatched to subscriber i of the
		/// invocation list, matched by position only.
		/// </summary>
		System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Windows.Threading.DispatcherOperation>> pendingOperations =
			new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Windows.Threading.DispatcherOperation>>();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="thisPtr"> this pointer of the object</param>
		public Win32PropertyNotifyBase(PELLERIX.CommonPCL.PropertyNotifyBase thisPtr)
		{
			_this = thisPtr;
		}

		/// <summary>
		/// Raises the PropertyChanged event.
		/// Calls all subscribers of the event through the dispatcher, skipping those whose last call is still pending.
		/// </summary>
		/// <param name="propertyName">name of the changed property</param>
		public void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler propertyChanged =
				_this.GetPropertyChangedHandler();
			if (propertyChanged != null)
			{
				System.Collections.Generic.List<System.Windows.Threading.DispatcherOperation> operations = null;
				// Dictionary keys cannot be null, so a null property name is tracked under the
				// empty key.
				string key = propertyName ?? string.Empty;
				if (pendingOperations.ContainsKey(key))
				{
					operations = pendingOperations[key];
				}
				else
				{
					operations = new System.Collections.Generic.List<System.Windows.Threading.DispatcherOperation>();
				}

				System.Delegate[] delegates = propertyChanged.GetInvocationList();
				if (PELLERIX.CommonPCL.PropertyNotifyBase.ActivateProfiling)
				{
					PELLERIX.Common.FunctionDebug.PropertyCalled(_this.GetType().Namespace + "." + _this.GetType().Name, propertyName, delegates.Length);
				}

				for (int i = 0; i < delegates.Length; i++)
				{
					// Example: with three subscribers and a stored list of [pending, completed],
					// subscriber 0 is skipped, subscriber 1's new operation replaces index 1, and
					// subscriber 2's is appended.
					if ((i >= operations.Count || operations[i] == null || operations[i].Status != System.Windows.Threading.DispatcherOperationStatus.Pending))
					{
						System.Delegate del = delegates[i];
						System.ComponentModel.PropertyChangedEventArgs args = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
						System.Windows.Threading.DispatcherOperation op = PELLERIX.Common.Helper.callDispatcherDelegate(del, new object[] { _this, args }, System.Windows.Threading.DispatcherPriority.Input);

						if (i < operations.Count)
						{
							operations[i] = op;
						}
						else
						{
							operations.Add(op);
						}
					}
				}

				// Storing the list back is needed when it was created above rather than found.
				pendingOperations[key] = operations;
			}
		}
	}
}
