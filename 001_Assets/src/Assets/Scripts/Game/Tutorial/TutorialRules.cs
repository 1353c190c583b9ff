/*
 * Tutorial rule data: a rule places a team's unit template at a point and lists its turns, each
 * holding per-action settings for hints, pointers, allowed coordinates, UI unlocking and grids.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.Tutorial
{
	public class TutorialRules
	{
		public TeamId team;
		public string TemplateId;
		public Point Position;

		public int Order;
		public int id;
		public List<RuleTurn> ruleTurn;
	}

	public class RuleTurn
	{
		public int turn;
		public RuleAction[] actions;
		public RuleAction oneForAllAction;

		/// <summary>
		/// A set oneForAllAction is returned for every index; otherwise an index at or past the
		/// array length, such as 3 with three actions, gives null.
		/// </summary>
		public RuleAction GetAction(int action)
		{
			if (oneForAllAction!=null)
			{
				return oneForAllAction;
			}

			if (action >= actions.Length)
			{
				return null;
			}
			return actions[action];
		}
	}

	public class RuleAction
	{
		public int action;

		public Point? availableCoords;

		public string abilityId;
		public bool showHint = false;
		public int hintIndex = -1;
		public Type hintPointerType;
		public bool showPointer = true;
		public Point? hintPoint;
		public bool unlockUI;
		public bool focusToPointer;
		public bool autoTurn = true;

		public Grid showGrid = Grid.Movement | Grid.Attack;

		public enum Grid
		{
			Movement = 1,
			Attack = 2,
		}
	}
}
