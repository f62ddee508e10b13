// Stand-in for Fungus's Flowchart (third-party Unity package); not Fungus's code.
// A flowchart holds named float, integer and string variables. Its blocks are scene data, so the
// host registers each block as an action: ExecuteBlock runs it and marks it executing until
// StopAllBlocks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
	public class Flowchart : MonoBehaviour
	{
		internal class Variable<T>
		{
			public string key;
			public T value;
		}

		internal class Block
		{
			public string name;
			public Action run;
		}

		List<Variable<float>> floatVariables = new List<Variable<float>>();
		List<Variable<int>> integerVariables = new List<Variable<int>>();
		List<Variable<string>> stringVariables = new List<Variable<string>>();
		List<Block> blocks = new List<Block>();
		List<string> executing = new List<string>();

		static T Get<T>(List<Variable<T>> list, string key)
		{
			Variable<T> v = list.Find(x => x.key == key);
			return v == null ? default(T) : v.value;
		}

		static void Set<T>(List<Variable<T>> list, string key, T value)
		{
			Variable<T> v = list.Find(x => x.key == key);
			if (v == null)
			{
				v = new Variable<T> { key = key };
				list.Add(v);
			}
			v.value = value;
		}

		public float GetFloatVariable(string key) { return Get(floatVariables, key); }
		public void SetFloatVariable(string key, float value) { Set(floatVariables, key, value); }
		public int GetIntegerVariable(string key) { return Get(integerVariables, key); }
		public void SetIntegerVariable(string key, int value) { Set(integerVariables, key, value); }
		public string GetStringVariable(string key) { return Get(stringVariables, key); }
		public void SetStringVariable(string key, string value) { Set(stringVariables, key, value); }

		/// <summary>Runs the block; false when there is no such block or it is already executing.</summary>
		public bool ExecuteBlock(string blockName)
		{
			Block block = blocks.Find(b => b.name == blockName);
			if (block == null)
			{
				Debug.LogError("Block " + blockName + " does not exist");
				return false;
			}
			if (executing.Contains(blockName))
			{
				Debug.LogWarning("Block " + blockName + " is already executing");
				return false;
			}
			executing.Add(blockName);
			if (block.run != null) block.run();
			return true;
		}

		public void StopAllBlocks() { executing.Clear(); }

		public bool HasExecutingBlocks() { return executing.Count > 0; }

		internal void SetBlock(string blockName, Action run)
		{
			blocks.RemoveAll(b => b.name == blockName);
			blocks.Add(new Block { name = blockName, run = run });
		}
	}
}
