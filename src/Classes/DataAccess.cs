using System;
using System.IO;
using SQLite.Net;
using Xamarin.Essentials;

namespace App_Telemetria.Classes
{
    //banco local do app (pasta de dados do app): guarda o usuário do "lembrar-me"
    public class DataAccess : IDisposable
    {
        /// <summary>
        /// Path is the app's local data folder, created in the constructor.
        /// </summary>
        private readonly SQLiteConnection connection;
        //chave da senha do usuário lembrado no armazenamento seguro do aparelho
        private const string chaveSenha = "user_secret";

        public DataAccess()
        {
            var pasta = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Does nothing when the folder already exists. It makes sure the path is valid before
            // SQLite opens the file.
            Directory.CreateDirectory(pasta);
            connection = new SQLiteConnection(Path.Combine(pasta, "App_Telemetria.db3"));
        }

        //guarda o usuário no lugar do que estava
        public void Inserir(User user)
        {
            // Creates the table only when it is missing. Without it, DeleteAll would fail on a
            // fresh install.
            connection.CreateTable<User>();
            // Clearing first keeps at most one row, so First<User>() always returns the last user
            // saved.
            connection.DeleteAll<User>();
            connection.Insert(user);
            // A null secret leaves secure storage unchanged.
            if (user.Secret != null)
            {
                SecureStorage.SetAsync(chaveSenha, user.Secret).GetAwaiter().GetResult();
            }
        }

        //primeiro registro da tabela, null se ela não existe ou está vazia
        public T First<T>() where T : new()
        {
            var tabela = connection.GetMapping<T>().TableName;
            // An empty column list means the table does not exist. Table<T>() would fail on a
            // missing table.
            if (connection.GetTableInfo(tabela).Count == 0)
            {
                return default(T);
            }
            var item = connection.Table<T>().FirstOrDefault();
            if (item is User user)
            {
                // Secret is not a column, so it is restored from secure storage every time a user
                // is read.
                user.Secret = SecureStorage.GetAsync(chaveSenha).GetAwaiter().GetResult();
            }
            return item;
        }

        public void Delete<T>(T item)
        {
            connection.Delete(item);
            if (item is User)
            {
                SecureStorage.Remove(chaveSenha);
            }
        }

        //apaga todas as tabelas do banco
        public void DeleteDatabase()
        {
            // Tables named sqlite_ belong to SQLite itself and cannot be dropped.
            var tabelas = connection.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'");
            foreach (var tabela in tabelas)
            {
                connection.Execute("DROP TABLE IF EXISTS \"" + tabela + "\"");
            }
            // Removed as well, so no stored password outlives the user row.
            SecureStorage.Remove(chaveSenha);
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
