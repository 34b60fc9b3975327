-- Stand-in for SQL Server: what PostgreSQL needs to take the project's T-SQL, and the tables the COSystemLib
-- stand-in keeps. All in schema cosystem, which the connection string puts on the search path after public.
create schema cosystem;
set search_path = cosystem;
create domain datetime as timestamp(3);
create function getdate() returns timestamp(3) language sql stable as 'select localtimestamp(3)';
create function isnull(anycompatible, anycompatible) returns anycompatible language sql immutable as 'select coalesce($1, $2)';
create function len(text) returns int language sql immutable as 'select length(rtrim($1))';
create function scope_identity() returns bigint language sql as 'select lastval()';
create operator + (leftarg = text, rightarg = text, function = textcat);
create table COSystem_Procedure (Name varchar(128) primary key, Body text);
create table System_UserRight (UserID bigint, RightID varchar(20));
