/*
 * Holds an ID string and template bytes, both of which must be non-null, and can be created only
 * inside this assembly.
 */
namespace Neurotec.Biometrics.VeriFingerDemo
{
	public class Record
	{
		string id;
		byte[] template;

		internal Record(string id, byte[] template)
		{
			if (id == null) throw new System.ArgumentNullException(nameof(id));
			if (template == null) throw new System.ArgumentNullException(nameof(template));
			this.id = id;
			this.template = template;
		}

		public string ID { get { return this.id; } }

		public byte[] Template { get { return this.template; } }
	}
}
