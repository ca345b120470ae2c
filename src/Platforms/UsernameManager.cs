/*
 * Keeps a username in app preferences under the key "Username"; reading it while the key is absent
 * or empty stores and returns a generated value instead.
 */
using EvraBex.Platforms;


namespace EvraBex.Platforms
{
    public static class UsernameManager
    {
        public static void SetUsername(string username)
        {
            Preferences.Set("Username", username);
            
           
        }

        public static string RetrieveUsername()
        {
            // Try to retrieve existing username
            string existingUsername = Preferences.Get("Username", null);

            // If no username is found, generate a new one
            if (string.IsNullOrEmpty(existingUsername))
            {
                existingUsername = GenerateUniqueUsername();
                // Saving the generated value means later reads return it directly, and an empty
                // string saved through SetUsername is replaced on the next read.
                Preferences.Set("Username", existingUsername);
            }

            return existingUsername;
        }


        private static string GenerateUniqueUsername()
        {
            return "DefaultUser123";
        }
    }

}
