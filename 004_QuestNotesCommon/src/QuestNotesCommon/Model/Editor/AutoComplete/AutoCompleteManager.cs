/*
 * Maintains editor auto-complete candidates: fixed argument keywords, variable setters with their
 * allowed argument names, and reference-counted ids of board objects, controls and variables found
 * in command properties. Loading walks scenario events, boards and nested child events. It reads
 * each command's properties by reflection and classifies them with CommandControlMemberAttribute,
 * caching the result per property. Each id is counted per scope (scenario, board or event) in an
 * AutoCompleteItem, so an id used in many places stays one entry until its counts are removed.
 * Update, Add and Delete keep the counts in step as commands change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Variable;

namespace QuestNotesCommon.Model.Editor.AutoComplete
{
	public static class AutoCompleteManager
	{
		/// <summary>
		/// Holds three keys, BoardObject, Control and Variable, set by InitializeDictionaries. Add
		/// and Delete index it directly, so any other member type throws KeyNotFoundException.
		/// </summary>
		public static Dictionary<CommandControlMemberType, ObservableCollection<AutoCompleteItem>> IdCollections { get; private set; }
		public static ObservableCollection<string> ArgumentCollection { get; set; }
		/// <summary>
		/// Maps each setter to the names of its argument enum, or to null when it has none.
		/// </summary>
		public static Dictionary<VariableSetterBase, IEnumerable<string>> VariableCollection { get; set; }

		//コマンド獲得から行うとプロパティなど取得できるので使用しています。
		private static Dictionary<System.Reflection.PropertyInfo, CommandControlMemberType> _memberTypes;

		/// <summary>
		/// Entry with the VariableName variable and an unknown value type, whose script, expression
		/// and value are all null. It is added first to VariableCollection with no argument names.
		/// </summary>
		private class VariableSetterMock : VariableSetterBase
		{
			public override string VariableName
			{
				get { return "variable"; }
			}

			public override VariableValueType ValueType
			{
				get { return VariableValueType.Unknown; }
			}

			public override string ToScript()
			{
				return null;
			}

			public override IEnumerable<string> GetExpression()
			{
				return null;
			}

			public override string GetValue(EventInvoker eventInvoker)
			{
				return null;
			}
		}
		static AutoCompleteManager()
		{
			ArgumentCollection = new ObservableCollection<string>();
			ArgumentCollection.Add("@argument");
			ArgumentCollection.Add("@return");
			VariableCollection = new Dictionary<VariableSetterBase, IEnumerable<string>>();
			VariableCollection.Add(new VariableSetterMock(), null);

			// Setters with an empty name are skipped; the rest get the enum names of their
			// argument type as candidates.
			foreach (var setter in EditableUtility.GetVariableList())
			{
				if (string.IsNullOrEmpty(setter.VariableName))
				{
					continue;
				}
				var args = EditableUtility.GetSetterArgumentType(setter.GetType());
				if (args != null)
				{
					VariableCollection.Add(setter, Enum.GetNames(args).ToList());
				}
				else
				{
					VariableCollection.Add(setter, null);
				}
			}

			InitializeDictionaries();
		}

		/// <summary>
		/// Rebuilds from scratch: clears the dictionaries and the cache, then counts scenario
		/// events and every board under the Scenario scope.
		/// </summary>
		public static void LoadSourceScenario()
		{
			InitializeDictionaries();
			foreach (var commandControl in UserDataManager.ScenarioData.EventList)
			{
				LoadProperties(commandControl, Operations.Add, AutoCompleteType.Scenario);
			}
			foreach (var board in UserDataManager.ScenarioData.BoardDataList)
			{
				LoadSourcesBoard(board, AutoCompleteType.Scenario);
			}
		}
		public static void LoadSourceEvent(EventData eventData, AutoCompleteType type = AutoCompleteType.Event)
		{
			LoadProperties(eventData, Operations.Add, type);
		}

		public static void LoadSourcesBoard(BoardData board, AutoCompleteType type = AutoCompleteType.Board)
		{
			// Zeroes Count and BoardCount on all items and drops the ones left empty before the
			// board is counted.
			RefreshDictionaries(true);
			foreach (var eventData in board.EventList)
			{
				LoadSourceEvent(eventData, type);
			}
			// Object creation commands are only counted when loading under the Board scope, not
			// during a scenario load.
			if (type == AutoCompleteType.Board)
			{
				foreach (var createObjectCommand in board.ObjectList)
				{
					LoadProperties(createObjectCommand, Operations.Add, type);
				}
			}
		}

		private static void InitializeDictionaries()
		{
			IdCollections = new Dictionary<CommandControlMemberType, ObservableCollection<AutoCompleteItem>>();
			IdCollections[CommandControlMemberType.BoardObject] = new ObservableCollection<AutoCompleteItem>();
			IdCollections[CommandControlMemberType.Control] = new ObservableCollection<AutoCompleteItem>();
			IdCollections[CommandControlMemberType.Variable] = new ObservableCollection<AutoCompleteItem>();
			_memberTypes = new Dictionary<System.Reflection.PropertyInfo, CommandControlMemberType>();
		}

		public static void RefreshDictionaries(bool isBoard)
		{
			foreach (var idCollection in IdCollections)
			{
				//リストから削除するのでToList
				foreach (var item in idCollection.Value.ToList())
				{
					item.Count = 0;
					if (isBoard)
					{
						item.BoardCount = 0;
					}
					if (item.IsEmptyCount())
					{
						idCollection.Value.Remove(item);
					}
				}
			}
		}

		private static void LoadProperties(CommandBase command, Operations operation, AutoCompleteType completeType)
		{
			foreach (var pinfo in command.GetType().GetProperties())
			{
				CommandControlMemberType type;

				// Member types are cached per PropertyInfo, and InitializeDictionaries empties the
				// cache.
				if (_memberTypes.ContainsKey(pinfo))
				{
					type = _memberTypes[pinfo];
				}
				else
				{
					type = CommandControlMemberAttribute.GetType(command, pinfo.Name);
					_memberTypes[pinfo] = type;
				}

				var currentType = completeType;
				var value = pinfo.GetValue(command);
				// Null, empty and special-text values are never counted.
				if (value == null || string.IsNullOrEmpty(value.ToString()) || TextUtility.IsSpecialText(value.ToString()))
				{
					continue;
				}
				// Variable ids take their scope from the operation. Save, SaveGlobal, Delete,
				// DeleteGlobal and LoadGlobal count as Scenario, and the board operations count as
				// Board. Other operations count as Event, while commands that are not variable
				// operations keep the given scope.
				if (type == CommandControlMemberType.Variable)
				{
					var vcommand = command as VariableOperationCommandBase;
					if (vcommand != null)
					{
						if (vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.Save ||
							vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.SaveGlobal ||
							vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.Delete ||
							vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.DeleteGlobal ||
							vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.LoadGlobal)
						{
							currentType = AutoCompleteType.Scenario;
						}
						else if (vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.SaveBoard ||
								 vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.DeleteBoard ||
								 vcommand.OperationType == VariableOperationCommandBase.VariableOperationType.LoadBoard)
						{
							currentType = AutoCompleteType.Board;
						}
						else
						{
							currentType = AutoCompleteType.Event;
						}
					}
				}
				else if (type == CommandControlMemberType.BoardObject || type == CommandControlMemberType.Control)
				{
					// Board objects and controls found inside an event are counted under Board
					// instead.
					if (completeType == AutoCompleteType.Event)
					{
						currentType = AutoCompleteType.Board;
					}
				}
				else
				{
					// Properties of any other member type are ignored.
					continue;
				}
				switch (operation)
				{
					case Operations.Add:
						Add(type, value.ToString(), currentType);
						break;
					case Operations.Delete:
						Delete(type, value.ToString(), currentType);
						break;
				}
			}
		}

		/// <summary>
		/// Lowers the scope count on the first item with this value and removes the item once
		/// IsEmptyCount is true; an unknown value is ignored.
		/// </summary>
		public static void Delete(CommandControlMemberType type, string value, AutoCompleteType completeType)
		{
			var collection = IdCollections[type];
			var removeTarget = collection.Where(p => p.Value == value.ToString()).FirstOrDefault();

			if (removeTarget != null)
			{
				removeTarget.RemoveCount(completeType);

				if (removeTarget.IsEmptyCount())
				{
					collection.Remove(removeTarget);
				}
			}
		}

		/// <summary>
		/// Duplicate values share one item, whose count for the scope is raised; a new value gets a
		/// fresh item counted once.
		/// </summary>
		public static void Add(CommandControlMemberType type, string value, AutoCompleteType completeType)
		{
			var collection = IdCollections[type];
			var existingItem = collection.Where(p => p.Value == value.ToString()).FirstOrDefault();

			if (existingItem != null)
			{
				existingItem.AddCount(completeType);
			}
			else
			{
				var item = new AutoCompleteItem();
				item.Value = value;
				item.AddCount(completeType);
				collection.Add(item);
			}

		}

		/// <summary>
		/// Walks the event's own commands, then recurses into each child event with the same
		/// operation and scope.
		/// </summary>
		private static void LoadProperties(EventData eventData, Operations operation, AutoCompleteType completeType)
		{
			foreach (var command in eventData.CommandList)
			{
				LoadProperties(command, operation, completeType);
			}
			foreach (var childEvent in eventData.ChildEvent)
			{
				LoadProperties(childEvent, operation, completeType);
			}
		}

		public static void Delete(EventData eventData, AutoCompleteType type)
		{
			LoadProperties(eventData, Operations.Delete, type);
		}

		public static void Add(EventData eventData, AutoCompleteType type)
		{
			LoadProperties(eventData, Operations.Add, type);
		}

		/// <summary>
		/// Removes the old command's contributions, if there is one, before counting the new
		/// command, so an edited id moves its count instead of leaving the old value listed.
		/// </summary>
		public static void Update(CommandBase oldCommand, CommandBase newCommand, AutoCompleteType type)
		{
			if (oldCommand != null)
			{
				LoadProperties(oldCommand, Operations.Delete, type);
			}
			LoadProperties(newCommand, Operations.Add, type);
		}

		public static void Delete(CommandBase command, AutoCompleteType type)
		{
			LoadProperties(command, Operations.Delete, type);
		}

		private enum Operations
		{
			Add,
			Delete
		}
	}
}
