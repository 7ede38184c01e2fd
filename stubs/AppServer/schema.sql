-- Stand-in for the company's application server: the data of its in-memory SQLite database.
create table usuarios (usuario text primary key, clave text, nombre text);
create table programas (codigo text primary key, ruta text);
create table salidas (programa text, usuario text, fecha text);
create table rmt (numero integer primary key autoincrement, empresa text, datos text);

insert into usuarios values ('ADMIN', 'clave1', 'Administrador');
insert into programas values ('VENTAS', 'C:\Programas\Ventas.exe');
insert into programas values ('COMPRAS', 'C:\Programas\Compras.exe');
