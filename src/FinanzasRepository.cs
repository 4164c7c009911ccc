/*
 * Stores financial movements and three lookup tables (concepts, work departments and movement
 * types) in a SQLite database, using Dapper for every query. Each constructor resolves a
 * connection string and then creates any missing tables and the index, so an instance can be used
 * as soon as it is built. Every data method opens its own connection through GetConnection, runs
 * one parameterized statement and disposes the connection before returning, so calls share only
 * the connection string. Inserts return the new row id, and updates and deletes report whether any
 * row matched. ExportToCsvAsync reuses the joined movement query to write a semicolon-separated
 * file.
 */
using System.Data;
using System.IO;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using CytaVo.Models;
using System.Collections.Generic;
using System.Text;
namespace CytaVo;

    public class FinanzasRepository
    {
        /// <summary>
        /// Set once by a constructor and then used for the schema setup and for every connection
        /// this class opens.
        /// </summary>
        private readonly string _connectionString;

        public FinanzasRepository()
        {
            // Reads the entry named "DefaultConnection" through AppConfig.
            var config = new AppConfig();
            _connectionString = config.GetConnectionString("DefaultConnection");
            // Runs on every construction; the IF NOT EXISTS clauses make repeated runs leave
            // existing tables and data untouched.
            InitializeDatabase();
        }
        /// <summary>
        /// Lets the caller supply the connection string directly while still getting the same
        /// schema setup.
        /// </summary>
        public FinanzasRepository(string connectionString)
        {
            _connectionString = connectionString;
            InitializeDatabase();
        }
        /// <summary>
        /// Creates the lookup tables first, then Movimientos, which references them, and finally
        /// the index, which fails if Movimientos does not exist yet.
        /// </summary>
        private void InitializeDatabase()
        {
            using var connection = new SqliteConnection(_connectionString);
            connection.Open();
            
            const string createConceptoTable = @"
                CREATE TABLE IF NOT EXISTS Concepto (
                    ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                    Nombre TEXT NOT NULL
                )";
                
            const string createDepartTrabajoTable = @"
                CREATE TABLE IF NOT EXISTS DepartTrabajo (
                    Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                    Nombre TEXT NOT NULL,
                    Descripcion TEXT NULL
                )";
                
            const string createTipoMovimientoTable = @"
                CREATE TABLE IF NOT EXISTS TipoMovimiento (
                    ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                    Nombre TEXT NOT NULL
                )";
                
            // Fecha columns are TEXT, so date ordering in the queries below is by string
            // comparison. A value such as 2024-03-01 sorts correctly only because year, month and
            // day run from most to least significant.
            const string createMovimientosTable = @"
                CREATE TABLE IF NOT EXISTS Movimientos (
                    ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                    Monto REAL NOT NULL,
                    TipoMov INTEGER NOT NULL,
                    DeptoTrabajo INTEGER NOT NULL,
                    FechaMovimiento TEXT NOT NULL,
                    FechaRegistro TEXT NOT NULL,
                    Concepto INTEGER NOT NULL,
                    Descripcion TEXT,
                    FOREIGN KEY(TipoMov) REFERENCES TipoMovimiento(ID),
                    FOREIGN KEY(DeptoTrabajo) REFERENCES DepartTrabajo(Id),
                    FOREIGN KEY(Concepto) REFERENCES Concepto(ID)
                )";

            // Composite index with Concepto first, so it serves lookups on Concepto alone or on
            // Concepto together with TipoMov, but not on TipoMov alone.
            const string createIndex = @"
                CREATE INDEX IF NOT EXISTS Mov ON Movimientos (Concepto ASC, TipoMov ASC)";
                
            connection.Execute(createConceptoTable);
            connection.Execute(createDepartTrabajoTable);
            connection.Execute(createTipoMovimientoTable);
            connection.Execute(createMovimientosTable);
            connection.Execute(createIndex);
        }
        
        /// <summary>
        /// Returns a new, unopened connection that the caller owns and must dispose; Dapper opens
        /// it for the duration of each call.
        /// </summary>
        public IDbConnection GetConnection()
        {
            return new SqliteConnection(_connectionString);
        }


        #region Movimientos CRUD

        /// <summary>
        /// The INSERT leaves out ID so AUTOINCREMENT assigns it. The trailing SELECT runs in the
        /// same command, which matters because last_insert_rowid is tracked per connection, and
        /// ExecuteScalarAsync returns its single value as the new id.
        /// </summary>
        public async Task<int> CreateMovimientoAsync(Movimiento movimiento)
        {
            using IDbConnection connection = GetConnection();
            string sql = @"INSERT INTO Movimientos 
                        (Monto, TipoMov, DeptoTrabajo, FechaMovimiento, FechaRegistro, Concepto, Descripcion)
                        VALUES (@Monto, @TipoMov, @DeptoTrabajo, @FechaMovimiento, @FechaRegistro, @Concepto, @Descripcion);
                        SELECT last_insert_rowid();";
            var id = await connection.ExecuteScalarAsync<int>(sql, movimiento);
            return id;
        }

        public async Task<IEnumerable<Movimiento>> GetAllMovimientosAsync()
        {
            using IDbConnection connection = GetConnection();
            // Newest first, relying on the text ordering of FechaMovimiento described at the table
            // definition.
            string sql = "SELECT * FROM Movimientos ORDER BY FechaMovimiento DESC";
            return await connection.QueryAsync<Movimiento>(sql);
        }

        /// <summary>
        /// The INNER JOINs drop any movement whose type, department or concept row is missing. The
        /// aliases such as TipoMovNombre are what Dapper uses to fill the matching
        /// MovimientoCompleto properties.
        /// </summary>
        public async Task<IEnumerable<MovimientoCompleto>> GetAllMovimientosCompletosAsync()
        {
            using var connection = GetConnection();
            const string sql = @"
                SELECT 
                    m.ID, m.Monto, m.FechaMovimiento, m.FechaRegistro, m.Descripcion,
                    tm.ID as TipoMovID, tm.Nombre as TipoMovNombre,
                    dt.Id as DeptoTrabajoID, dt.Nombre as DeptoTrabajoNombre,
                    c.ID as ConceptoID, c.Nombre as ConceptoNombre
                FROM Movimientos m
                INNER JOIN TipoMovimiento tm ON m.TipoMov = tm.ID
                INNER JOIN DepartTrabajo dt ON m.DeptoTrabajo = dt.Id
                INNER JOIN Concepto c ON m.Concepto = c.ID
                ORDER BY m.FechaMovimiento DESC";
                
            return await connection.QueryAsync<MovimientoCompleto>(sql);
        }

        public async Task<Movimiento?> GetMovimientoByIdAsync(int id)
        {
            using IDbConnection connection = GetConnection();
            string sql = "SELECT * FROM Movimientos WHERE ID = @Id";
            // Returns null when no row has this id.
            return await connection.QueryFirstOrDefaultAsync<Movimiento>(sql, new { Id = id });
        }

        /// <summary>
        /// FechaRegistro is not in the SET list, so it keeps the value stored at insert. Returns
        /// false when no row has the given ID.
        /// </summary>
        public async Task<bool> UpdateMovimientoAsync(Movimiento movimiento)
        {
            using IDbConnection connection = GetConnection();
            string sql = @"UPDATE Movimientos SET 
                        Monto = @Monto,
                        TipoMov = @TipoMov,
                        DeptoTrabajo = @DeptoTrabajo,
                        FechaMovimiento = @FechaMovimiento,
                        Concepto = @Concepto,
                        Descripcion = @Descripcion
                        WHERE ID = @ID";
            int affectedRows = await connection.ExecuteAsync(sql, movimiento);
            return affectedRows > 0;
        }

        public async Task<bool> DeleteMovimientoAsync(int id)
        {
            using IDbConnection connection = GetConnection();
            string sql = "DELETE FROM Movimientos WHERE ID = @Id";
            // Returns false when no row had this id, so a repeated delete of the same id gives
            // true and then false.
            int affectedRows = await connection.ExecuteAsync(sql, new { Id = id });
            return affectedRows > 0;
        }

        #endregion

        #region Conceptos CRUD

        public async Task<IEnumerable<Concepto>> GetAllConceptosAsync()
        {
            using IDbConnection connection = GetConnection();
            string sql = "SELECT * FROM Concepto ORDER BY Nombre";
            return await connection.QueryAsync<Concepto>(sql);
        }

        public async Task<int> CreateConceptoAsync(Concepto concepto)
        {
            using IDbConnection connection = GetConnection();
            // Follows the same insert-then-last_insert_rowid pattern as CreateMovimientoAsync.
            string sql = "INSERT INTO Concepto (Nombre) VALUES (@Nombre); SELECT last_insert_rowid();";
            int id = await connection.ExecuteScalarAsync<int>(sql, concepto);
            return id;
        }

        public async Task<bool> UpdateConceptoAsync(Concepto concepto)
        {
            using var connection = GetConnection();
            const string sql = @"UPDATE Concepto 
                    SET Nombre = @Nombre
                    WHERE Id = @Id;";

            // The anonymous object maps concepto.ID to @Id. SQLite matches column names regardless
            // of case, so WHERE Id finds the ID column.
            var rowsAffected = await connection.ExecuteAsync(sql, new { concepto.Nombre, Id = concepto.ID });
            return rowsAffected > 0;
        }
        #endregion

        #region DepartamentosTrabajo CRUD

        public async Task<IEnumerable<DepartTrabajo>> GetAllDepartamentosAsync()
        {
            using IDbConnection connection = GetConnection();
            string sql = "SELECT * FROM DepartTrabajo ORDER BY Nombre";
            return await connection.QueryAsync<DepartTrabajo>(sql);
        }

        public async Task<int> CreateDepartamentoAsync(DepartTrabajo departamento)
        {
            using IDbConnection connection = GetConnection();
            // Descripcion may be null, matching the nullable column in DepartTrabajo.
            string sql = "INSERT INTO DepartTrabajo (Nombre, Descripcion) VALUES (@Nombre, @Descripcion); SELECT last_insert_rowid();";
            int id = await connection.ExecuteScalarAsync<int>(sql, departamento);
            return id;
        }

        public async Task<bool> UpdateDepartamentoAsync(DepartTrabajo departamento)
{
    using var connection = GetConnection();
    const string sql = @"UPDATE DepartTrabajo 
                    SET Nombre = @Nombre, 
                        Descripcion = @Descripcion
                    WHERE Id = @Id;";

    // Passes ID as @Id, as UpdateConceptoAsync does.
    var rowsAffected = await connection.ExecuteAsync(sql, new { departamento.Nombre, departamento.Descripcion, Id = departamento.ID });
    return rowsAffected > 0;
}

        #endregion

        #region TipoMovimiento CRUD
        public async Task<IEnumerable<TipoMovimiento>> GetAllTiposMovimientoAsync()
        {
            using IDbConnection connection = GetConnection();
            string sql = "SELECT * FROM TipoMovimiento ORDER BY Nombre";
            return await connection.QueryAsync<TipoMovimiento>(sql);
        }

        public async Task<int> CreateTipoMovimientoAsync(TipoMovimiento tipoMovimiento)
        {
            using IDbConnection connection = GetConnection();
            // Returns the new id the same way as the other Create methods.
            string sql = "INSERT INTO TipoMovimiento (Nombre) VALUES (@Nombre); SELECT last_insert_rowid();";
            int id = await connection.ExecuteScalarAsync<int>(sql, tipoMovimiento);
            return id;
        }

        public async Task<bool> UpdateTipoMovimientoAsync(TipoMovimiento tipomov)
        {
            using var connection = GetConnection();
            const string sql = @"UPDATE TipoMovimiento 
                    SET Nombre = @Nombre
                    WHERE Id = @Id;";

            // Returns false when no TipoMovimiento row has this ID.
            var rowsAffected = await connection.ExecuteAsync(sql, new { tipomov.Nombre, Id = tipomov.ID });
            return rowsAffected > 0;
        }
        #endregion
        

        #region Methods

        /// <summary>
        /// Builds the whole file in memory before writing it. File.WriteAllTextAsync with
        /// Encoding.UTF8 writes a byte-order mark ahead of the text and replaces any existing file
        /// at that path.
        /// </summary>
        public async Task<string> ExportToCsvAsync(string filePath)
{
    // 1. Obtener movimientos con los nombres de sus tablas relacionadas
    var movimientos = await GetAllMovimientosCompletosAsync();

    // 2. Construir el StringBuilder
    var csv = new StringBuilder();
    // Seven column names, in the same order as the fields appended for each row.
    csv.AppendLine("ID;FechaMovimiento;Monto;TipoMovimiento;Departamento;Concepto;Descripcion");
    
    // Movements come from GetAllMovimientosCompletosAsync, so they are newest first and exclude
    // any row dropped by its joins.
    foreach (var m in movimientos)
    {
        // Only Descripcion is wrapped in quotes, with inner quotes doubled: say "hi" becomes "say
        // ""hi""". A null description becomes an empty quoted field. Monto is formatted with the
        // current culture, so 1234.5 may be written as 1234,5.
        csv.AppendLine(
            $"{m.ID};" +
            $"{m.FechaMovimiento:yyyy-MM-dd};" +
            $"{m.Monto};" +
            $"{m.TipoMovNombre};" +               // ← Nombre real de tipo
            $"{m.DeptoTrabajoNombre};" +          // ← Nombre real de departamento
            $"{m.ConceptoNombre};" +              // ← Nombre real de concepto
            $"\"{m.Descripcion?.Replace("\"", "\"\"")}\""
        );
    }

    // 3. Escribir archivo
    await File.WriteAllTextAsync(filePath, csv.ToString(), Encoding.UTF8);
    // Returns the same path it was given.
    return filePath;
}
        #endregion
    }
