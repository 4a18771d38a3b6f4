/*
 * Replaces Zenject's binding for T with the serialized Settings instance, but only when Override
 * is set.
 */
using Zenject;

namespace Common
{
	public abstract class SettingsOverride<T>
	{
		public bool Override;
		public T Settings;

		public void OptionalRebind(DiContainer container)
		{
			if (Override)
			{
				container.Rebind<T>().FromInstance(Settings);
			}
		}
	}
}
