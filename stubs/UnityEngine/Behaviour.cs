// Stand-in for the Unity engine: UnityEngine.Behaviour (a component that can be enabled or disabled). Draws nothing; plays nothing.

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (this is MonoBehaviour)
					((MonoBehaviour)this).RefreshState();
			}
		}
	}
}
