/*
 * Drives the arena's CPU fighters through the AIBase tick loop, choosing behaviour from
 * GameManager.gameMode. In single-player arena mode only one agent holds the Attack stance at a
 * time: the balanced, active agent with the most stamina gets it, and it is handed on every three
 * seconds or as soon as the holder falls or is deactivated. In co-op each agent rolls its own
 * stance on every tick. Agents are read from the ArenaGame component on the same object, so that
 * component must exist when Start runs.
 */
using UnityEngine;

public class ArenaGameAI : AIBase
{
	#region Variables
		ArenaGame game;
		public int attackerIndex = 0;
		private float lastAttackerSwitchTime = 0.0f;
	#endregion
	
	#region Unity Overrides
	protected override void Start()
	{
		// game must be assigned before base.Start, because base.Start calls FindAgents, which
		// reads game.aiInstances.
		game = GetComponent<ArenaGame>();
		base.Start();
	}
	#endregion
	
	#region Virtual Function Overrides
	/// <summary>
	/// Returning false makes AIBase try again on the next frame instead of waiting
	/// 1/updateFrequency seconds, so a missing or fallen attacker is replaced quickly.
	/// </summary>
	protected override bool OnUpdateAI(float deltaTime)
	{		
		if(null == agents)
		{
			return(false);
		}

		switch(GameManager.gameMode)
		{
			#region SINGLE AI
			case GameManager.GameMode.ArenaSingle:
			if(!agents[attackerIndex])
			{
				// Mathf.Repeat wraps the advanced index, so with 10 agents index 9 becomes 10 and
				// then wraps to 0.
				attackerIndex = (int)Mathf.Repeat(++attackerIndex, agents.Length);
				return(false);
			}

			if(!agents[attackerIndex].character)
			{
				attackerIndex = (int)Mathf.Repeat(++attackerIndex, agents.Length);
				return(false);
			}
			if(!agents[attackerIndex].gameObject.activeSelf || !agents[attackerIndex].character.isBalanced)
			{
				SwitchAttacker();
				return(false);
			}
			else if(Time.time > lastAttackerSwitchTime + 3)
			{
				SwitchAttacker();
				return(true);
			}
				
			return(true);
			#endregion
			#region DOUBLE AI
			case GameManager.GameMode.ArenaCoop:
			for(int i = 0; i < agents.Length; i++)
			{
				// Random.Range with ints excludes the upper bound, so each agent has a 10 in 100
				// chance (draws 0 to 9) of Attack on every tick and is Neutral otherwise.
				agents[i].SetStance((Random.Range(0, 100) < 10 ? (AICharacter.AIStance.Attack) : (AICharacter.AIStance.Neutral)), 1.0f);
			}
			return(true);
			#endregion

			default:
			return(false);
		}
	}
	#endregion
	
	#region Private Functions
	/// <summary>
	/// Resets every agent to Neutral, then gives Attack to the best candidate. The switch time is
	/// stamped even when no agent qualifies, so the next timed rotation is three seconds away in
	/// either case.
	/// </summary>
	void SwitchAttacker()
	{
		//Neutralize
		for(int i = 0; i < agents.Length; i++)
		{
			agents[i].SetStance(AICharacter.AIStance.Neutral, 1.0f);
		}
		AICharacter Attacker = FindBestAttacker();
		//Let the best one attack
		if(null != Attacker)
		{
			Attacker.SetStance(AICharacter.AIStance.Attack, 2.0f);
			lastAttackerSwitchTime = Time.time;
		}
		else
		{
			lastAttackerSwitchTime = Time.time;
		}
	}
	
	/// <summary>
	/// Because the comparison is strict, ties keep the earlier agent. The winner's slot is also
	/// written to attackerIndex as a side effect.
	/// </summary>
	AICharacter FindBestAttacker()
	{			
		AICharacter Attacker = null;
		//find balanced agent with the most stamina
		for(int i = 0; i < agents.Length; i++)
		{
			if(!agents[i].gameObject.activeSelf)
				continue;			
			if(!agents[i].character)
				continue;
			if(!agents[i].character.isBalanced)
				continue;
			if(!Attacker || agents[i].character.stats.clampedStamina > Attacker.character.stats.clampedStamina)
			{
				Attacker = agents[i];
				attackerIndex = i;
			}			
		}
		return(Attacker);
	}
	#endregion
	
	#region Overrides
	protected override void FindAgents()
	{
		// Holds one AICharacter per entry of game.aiInstances, in the same order. An entry without
		// the component is null, and the attacker checks in OnUpdateAI step past it.
		agents = new  AICharacter[game.aiInstances.Count];
		for(int i = 0; i < agents.Length; i++)
		{
			agents[i] = game.aiInstances[i].GetComponent<AICharacter>();
		}
		base.FindAgents();
	}
	#endregion
}
