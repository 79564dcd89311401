# Set_Var_Obj.pm: a plain stand-in for the COBOL front end's Perl run-time module of this name,
# which no registry serves. The translated scripts "use" it and call nothing in it.
package Set_Var_Obj;
1;
