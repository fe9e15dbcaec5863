/*
 * Ties one script line's text box, its actor and the round button showing that actor into one
 * record. ScriptLineCollection finds these records by text box or button reference. The
 * parameterless constructor leaves all three null.
 */
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
	internal class ScriptLine
	{
		RoundTextButton m_actorButton;
		ScriptLineTextBox m_textBox;
		ScriptActor m_actor;

		#region Properties

		public ScriptLineTextBox TextBox
		{
			get
			{
				return m_textBox;
			}
			set
			{
				m_textBox = value;
			}
		}

		public ScriptActor Actor
		{
			get
			{
				return m_actor;
			}
			set
			{
				m_actor = value;
			}
		}

		public RoundTextButton ActorButton
		{
			get
			{
				return m_actorButton;
			}
			set
			{
				m_actorButton = value;
			}
		}

		#endregion

		public ScriptLine()
		{
		
		}

		public ScriptLine(ScriptLineTextBox textBox, ScriptActor actor, RoundTextButton actorButton)
		{
			m_actorButton = actorButton;
			m_textBox = textBox;
			m_actor = actor;
		}
	}
}
