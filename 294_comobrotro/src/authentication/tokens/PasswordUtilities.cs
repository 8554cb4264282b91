/*
 * Converts a password between chars and an encoded short array and back; null and empty inputs map
 * to null and empty outputs.
 */
namespace com.obrotro.authentication.tokens {
	public static class PasswordUtilities {

		public static short[] obfuscate(char[] plainText) {
			if(plainText == null)
				return null;
			else if(plainText.Length == 0)
				return new short[0];

			short[] result = new short[plainText.Length];
			result[0] = (short)(plainText[0] ^ OBFUSCATION_KEY);
			for(int i=1; i<plainText.Length; ++i) {
				result[i] = (short)((result[i-1] << 1) ^ (plainText[i]));
			}
			return result;
		}

		public static char[] unobfuscate(short[] obfText) {
			if(obfText == null)
				return null;
			else if(obfText.Length == 0)
				return new char[0];

			char[] result = new char[obfText.Length];
			result[0] = (char)(obfText[0] ^ OBFUSCATION_KEY);
			for(int i=1; i<obfText.Length; ++i) {
                result[i] = (char)((obfText[i-1] << 1) ^ (obfText[i]));
			}
			return result;
		}

        private static readonly short OBFUSCATION_KEY = 27709;
	}

}
