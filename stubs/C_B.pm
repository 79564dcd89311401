# C_B.pm: a plain stand-in for the COBOL front end's Perl run-time module of this name,
# which no registry serves. The translated scripts "use" it and call nothing in it.
package C_B;
1;
