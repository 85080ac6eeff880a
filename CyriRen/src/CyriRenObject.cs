using System;

namespace CyriRen
{
	/// <summary>
	/// Base for engine objects. The constructor calls the virtual Init, so an override runs before
	/// the derived class's own constructor body and field initialisers of that body.
	/// </summary>
	public abstract class CyriRenObject
	{
		public virtual void Update(double DT)
		{
			// Since this function is virtual, it's up to the Object to
			// override and define its per-frame logic.
		}

		public virtual void Destroy()
		{
			// We would never want to completely remove an object from memory.
			// Since this is a virtual function, it's up to the object to
			// override the function and define how it will handle cleanup.
			//
			// This function will usually just be called when something else
			// should no longer reference the target object.
		}

		public virtual void Log(String Information)
		{
			// Each line is prefixed with the runtime type name in brackets, so derived classes log
			// under their own name.
			LogFile.Write("[" + GetType().ToString() + "] " + Information);
		}

		protected virtual void Init()
		{
		}

		public virtual void Deploy()
		{
			
		}

		public CyriRenObject()
		{
			Init();
		}
	}
}
