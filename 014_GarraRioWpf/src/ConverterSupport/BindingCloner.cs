/*
 * Copies a WPF binding and can point it at a new source object. A plain Binding gets its settings
 * and validation rules copied. A MultiBinding or PriorityBinding gets its own settings copied, and
 * then each child is cloned with the same newSource, so a source given at the top reaches every
 * nested plain Binding. Any other BindingBase subclass throws NotSupportedException.
 */
using System;
using System.Windows.Controls;

namespace ConverterSupport
{
	internal static class BindingCloner
	{
		public static System.Windows.Data.BindingBase CloneBinding(this System.Windows.Data.BindingBase toClone, Object newSource)
		{
			System.Windows.Data.Binding simpleBinding = toClone as System.Windows.Data.Binding;
			if (simpleBinding != null)
			{
				System.Windows.Data.Binding newBinding = new System.Windows.Data.Binding
				{
					AsyncState = simpleBinding.AsyncState,
					BindingGroupName = simpleBinding.BindingGroupName,
					BindsDirectlyToSource = simpleBinding.BindsDirectlyToSource,
					Converter = simpleBinding.Converter,
					ConverterCulture = simpleBinding.ConverterCulture,
					ConverterParameter = simpleBinding.ConverterParameter,
					FallbackValue = simpleBinding.FallbackValue,
					IsAsync = simpleBinding.IsAsync,
					Mode = simpleBinding.Mode,
					NotifyOnSourceUpdated = simpleBinding.NotifyOnSourceUpdated,
					NotifyOnTargetUpdated = simpleBinding.NotifyOnTargetUpdated,
					NotifyOnValidationError = simpleBinding.NotifyOnValidationError,
					Path = simpleBinding.Path,
					StringFormat = simpleBinding.StringFormat,
					TargetNullValue = simpleBinding.TargetNullValue,
					UpdateSourceExceptionFilter = simpleBinding.UpdateSourceExceptionFilter,
					UpdateSourceTrigger = simpleBinding.UpdateSourceTrigger,
					ValidatesOnDataErrors = simpleBinding.ValidatesOnDataErrors,
					ValidatesOnExceptions = simpleBinding.ValidatesOnExceptions,
					XPath = simpleBinding.XPath,
				};

				// WPF allows only one of Source, ElementName and RelativeSource on a Binding, so
				// only one is set here. A non-null newSource wins; otherwise ElementName is used,
				// and otherwise RelativeSource, which may itself be null.
				if (newSource != null)
				{
					newBinding.Source = newSource;
				}
				else
				{
					if (simpleBinding.ElementName != null)
					{
						newBinding.ElementName = simpleBinding.ElementName;
					}
					else
					{
						newBinding.RelativeSource = simpleBinding.RelativeSource;
					}
				}

				// ValidationRules is a get-only collection, so rules are added one at a time. The
				// clone shares the same rule instances as the original.
				foreach (ValidationRule validationRule in simpleBinding.ValidationRules)
				{
					newBinding.ValidationRules.Add(validationRule);
				}

				return newBinding;
			}

			System.Windows.Data.MultiBinding multiBinding = toClone as System.Windows.Data.MultiBinding;
			if (multiBinding != null)
			{
				System.Windows.Data.MultiBinding newBinding = new System.Windows.Data.MultiBinding()
				{
					BindingGroupName = multiBinding.BindingGroupName,
					Converter = multiBinding.Converter,
					ConverterCulture = multiBinding.ConverterCulture,
					ConverterParameter = multiBinding.ConverterParameter,
					FallbackValue = multiBinding.FallbackValue,
					Mode = multiBinding.Mode,
					NotifyOnSourceUpdated = multiBinding.NotifyOnSourceUpdated,
					NotifyOnTargetUpdated = multiBinding.NotifyOnTargetUpdated,
					NotifyOnValidationError = multiBinding.NotifyOnValidationError,
					StringFormat = multiBinding.StringFormat,
					TargetNullValue = multiBinding.TargetNullValue,
					UpdateSourceExceptionFilter = multiBinding.UpdateSourceExceptionFilter,
					UpdateSourceTrigger = multiBinding.UpdateSourceTrigger,
					ValidatesOnDataErrors = multiBinding.ValidatesOnDataErrors,
					ValidatesOnExceptions = multiBinding.ValidatesOnExceptions
				};

				foreach (ValidationRule validationRule in multiBinding.ValidationRules)
				{
					newBinding.ValidationRules.Add(validationRule);
				}

				// Each child is cloned recursively, so a MultiBinding nested inside this one is
				// handled by the same method.
				foreach (System.Windows.Data.BindingBase childBinding in multiBinding.Bindings)
				{
					newBinding.Bindings.Add(CloneBinding(childBinding, newSource));
				}

				return newBinding;
			}

			System.Windows.Data.PriorityBinding priorityBinding = toClone as System.Windows.Data.PriorityBinding;
			if (priorityBinding != null)
			{
				System.Windows.Data.PriorityBinding newBinding = new System.Windows.Data.PriorityBinding()
				{
					BindingGroupName = priorityBinding.BindingGroupName,
					FallbackValue = priorityBinding.FallbackValue,
					StringFormat = priorityBinding.StringFormat,
					TargetNullValue = priorityBinding.TargetNullValue
				};

				foreach (System.Windows.Data.BindingBase childBinding in priorityBinding.Bindings)
				{
					newBinding.Bindings.Add(CloneBinding(childBinding, newSource));
				}

				return newBinding;
			}

			// Reached for any BindingBase type other than Binding, MultiBinding or
			// PriorityBinding.
			throw new NotSupportedException (Strings.BindingCloningNotImplementedFor + $" {toClone}");
		}
	}
}
